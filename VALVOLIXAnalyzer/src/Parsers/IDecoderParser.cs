/*
 * Declares loading decoders from a file, plus two reporting calls that take no arguments.
 */
namespace VALVOLIX.Analyzer.Parsers
{
    using System.Collections.Generic;

    using VALVOLIX.Analyzer.DataContracts;

    public interface IDecoderParser
    {
        IList<DecoderInfo> LoadFromFile(string filepath);
        void NotifyUnknowns();
        void ShowParseErrors();
    }
}
