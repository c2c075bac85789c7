/*
 * Reads a text log file and returns its lines that are not empty and do not start with '#'. Lines
 * already read can be skipped. GetNextList counts every physical line, blank and commented ones
 * too, so a later call can pass lastLineNumber back as skipLineNumber.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VALVOLIX.Analyzer.Agent.Parser.Implementations
{
    public class AnyLogParser : IAnyLogParser
    {
        private readonly Encoding defaultEncoding = Encoding.UTF8;

        #region resources

        public List<string> GetAllList(string path, out int lastLineNumber, Encoding encoding = null)
        {
            return GetNextList(path, 0, out lastLineNumber, encoding);
        }

        public List<string> GetNextList(string path, int skipLineNumber, out int lastLineNumber,
            Encoding encoding = null)
        {
            int count = 0;
            var res = new List<string>();
            using (var reader = new StreamReader(path, GetEncoding(encoding)))
            {
                if (skipLineNumber > 0)
                {
                    while (reader.Peek() > -1)
                    {
                        if (count >= skipLineNumber) break;
                        reader.ReadLine();
                        count++;
                    }
                }

                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();
                    count++;
                    if (!IsEmptyOrCommentedLine(line)) res.Add(line);
                }
            }
            lastLineNumber = count;
            return res;
        }

        #endregion

        #region support methods

        private Encoding GetEncoding(Encoding encoding)
        {
            return encoding ?? defaultEncoding;
        }

        private bool IsEmptyOrCommentedLine(string line)
        {
            // Only column 0 counts, so indented '#' lines and whitespace-only lines are kept.
            return line.Length == 0 || line[0] == '#';
        }

        #endregion
    }
}
