/*
 * Declares one call that takes an EventInfo and returns a bool.
 */
using VALVOLIX.Analyzer.DataContracts;

namespace VALVOLIX.Analyzer.Processors
{
    public interface IDecoderProcessor
    {
        bool DecodeEvent(EventInfo lf);
    }
}
