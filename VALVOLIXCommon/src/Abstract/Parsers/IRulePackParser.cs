/*
 * Declares loading a rules configuration from a path that is marked as required or optional.
 */
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Common.Abstract.Parsers
{
    public interface IRulePackParser
    {
        RulesConfig GetRulesConfig(string path, bool isRequired);
    }
}
