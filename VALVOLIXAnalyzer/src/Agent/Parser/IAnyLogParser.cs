/*
 * Declares reading a log file's lines, either all of them or those after a skipped count, and
 * reporting the last line number reached.
 */
namespace VALVOLIX.Analyzer.Agent.Parser
{
    using System.Collections.Generic;
    using System.Text;

    public interface IAnyLogParser
    {
        #region Public methods

        List<string> GetAllList(string path, out int lastLineNumber, Encoding encoding = null);

        List<string> GetNextList(string path, int skipLineNumber, out int lastLineNumber, Encoding encoding = null);

        #endregion
    }
}
