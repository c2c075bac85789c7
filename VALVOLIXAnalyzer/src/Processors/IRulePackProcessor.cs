/*
 * Declares rule pack handling for one organization: saving a pack to bytes, and loading one from
 * bytes or into a folder. It also covers validating a file against license information and setting
 * a rule pack name in an agent config file.
 */
namespace VALVOLIX.Analyzer.Processors
{
    using System;

    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Contracts.DataContracts.Licensing;

    public interface IRulePackProcessor
    {
        byte[] SavePack(Guid organizationId, bool isLoadedRulePack);

        void SetAgentConfigName(string filePath, string rulePackName);

        bool UnpackAndLoad(Guid organizationId, byte[] rulePackData, bool parseRules = true);

        bool UnpackToFolderAndLoad(Guid organizationId, string folderPath, byte[] rulePackData);

        bool Validate(string filepath, LicenseInformation licenseInfo, out string errorMessage);
    }
}
