/*
 * Converts between rule packs stored as zip archives and rule sets handled by the injected rule
 * set processor, using a fresh random temp folder as the staging area for each operation. To save,
 * the processor writes files into the folder and those files are zipped into a byte array; to
 * load, the bytes are unpacked into a folder and the processor loads from it. Validation unpacks a
 * file, has the parser read its config, and checks the pack's creation date against the license
 * and its required server version against the running assembly. Failures are logged and returned
 * as null or false rather than thrown.
 */
#region Directives

using System;
using System.IO;
using System.Reflection;
using VALVOLIX.Common.Abstract.Parsers;
using VALVOLIX.Common.Helpers;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.Contracts.DataContracts.Licensing;
using Ionic.Zlib;
using VALVOLIX.L10n.Properties;
using Ionic.Zip;
using Unity;
using NLog;
using Helpers.Utils.IO;

#endregion

namespace VALVOLIX.Analyzer.Processors.Implementations
{
    public class RulePackProcessor : IRulePackProcessor
    {
        #region Fields

        private readonly IRulePackParser rulePackParser;
        private readonly Logger log = LogManager.GetLogger(typeof(RulePackProcessor).ToString());

        #endregion

        #region Properties

        /// <summary>
        /// Set by the Unity container after construction, not through the constructor, and every
        /// public method uses it, so it must be resolved before any call.
        /// </summary>
        [Dependency]
        public IRuleSetProcessor RuleSetProcessor { get; set; }

        #endregion

        #region Constructor

        public RulePackProcessor(IRulePackParser rulePackParser)
        {
            this.rulePackParser = rulePackParser;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Returns the zipped bytes, or null if saving or zipping throws; the staging folder is
        /// removed in both cases, and a failure to delete it is only logged.
        /// </summary>
        public byte[] SavePack(Guid organizationId, bool isLoadedRulePack)
        {
            string ruleSetFolder = FileSystemTools.GenerateRandomPathInTempFolder();
            try
            {
                Directory.CreateDirectory(ruleSetFolder);
                RuleSetProcessor.Save(organizationId, ruleSetFolder, isLoadedRulePack);
                return ZipRulePack(ruleSetFolder);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            finally
            {
                try
                {
                    if (Directory.Exists(ruleSetFolder))
                    {
                        Directory.Delete(ruleSetFolder, true);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }
            return null;
        }

        /// <summary>
        /// Rewrites the pack at filePath in place by unpacking it, renaming the Windows agent
        /// config, saving it back and re-zipping over the original file; if a step before the final
        /// write throws, the original file is not rewritten.
        /// </summary>
        public void SetAgentConfigName(string filePath, string rulePackName)
        {
            string tempLocalFolder = FileSystemTools.GenerateRandomPathInTempFolder();
            try
            {
                // The path is random, so the folder normally does not exist yet; clearing any
                // leftover one makes unpacking start from an empty folder.
                if (Directory.Exists(tempLocalFolder))
                {
                    Directory.Delete(tempLocalFolder , true);
                }
                Directory.CreateDirectory(tempLocalFolder);
                ZipHelper.Unpack(filePath, tempLocalFolder);
                var agentConfigInfo = RuleSetProcessor.LoadWindowsAgentConfig(tempLocalFolder);

                agentConfigInfo.Name = rulePackName;

                RuleSetProcessor.SaveAgentConfig(tempLocalFolder, agentConfigInfo);

                File.WriteAllBytes(filePath, ZipRulePack(tempLocalFolder));
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            finally
            {
                Directory.Delete(tempLocalFolder, true);
            }
        }

        /// <summary>
        /// Passes saveSourcesInMemory as true, the only caller that does, while the staging folder
        /// is deleted in the finally block once loading returns.
        /// </summary>
        public bool UnpackAndLoad(Guid organizationId, byte[] rulePackData, bool parseRules = true)
        {
            var tempFolderPath = FileSystemTools.GenerateRandomPathInTempFolder();
            try
            {
                return DoUnpackToFolderAndLoad(organizationId, tempFolderPath, rulePackData, true, parseRules);
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
            finally
            {
                Directory.Delete(tempFolderPath, true);
            }
        }

        /// <summary>
        /// Wipes and refills folderPath and leaves the unpacked files there for the caller, loading
        /// with saveSourcesInMemory false and parseRules true.
        /// </summary>
        public bool UnpackToFolderAndLoad(Guid organizationId, string folderPath, byte[] rulePackData)
        {
            return DoUnpackToFolderAndLoad(organizationId, folderPath, rulePackData, false, true);
        }

        /// <summary>
        /// errorMessage starts as the generic incorrect-format text, so each early false return
        /// without its own message reports that text; it is empty only on success, and an exception
        /// replaces it with the exception's message.
        /// </summary>
        public bool Validate(string filepath, LicenseInformation licenseInfo, out string errorMessage)
        {
            errorMessage = Resources.RulesFileIncorrectFormat_Text;
            string tempLocalFolder = FileSystemTools.GenerateRandomPathInTempFolder();

            try
            {
                if (Directory.Exists(tempLocalFolder))
                {
                    Directory.Delete(tempLocalFolder, true);
                }
                Directory.CreateDirectory(tempLocalFolder);
                ZipHelper.Unpack(filepath, tempLocalFolder);
                // Only top-level files are counted, so an archive whose entries all sit inside
                // subfolders fails here.
                if (Directory.GetFiles(tempLocalFolder).Length == 0)
                {
                    return false;
                }
           
                // The parser is given the original archive path, not the unpacked folder.
                var rulesConfig = rulePackParser.GetRulesConfig(filepath, true);
                if (rulesConfig == null)
                {
                    return false;
                }

                // Packs created after the license's rule-update expiry date are rejected.
                if (rulesConfig.CreationDate > licenseInfo.UpdateRulesExpiredDate)
                {
                    errorMessage = Resources.UpdateRulesExpired_Text;
                    return false;
                }
                
                var serverVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (!IsValidServer(rulesConfig, serverVersion))
                {
                    errorMessage = Resources.UploadingRulesTooNew_Text;
                    return false;
                }

                errorMessage = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                errorMessage = e.Message;
                return false;
            }
            finally
            {
                Directory.Delete(tempLocalFolder, true);
            }
        }
      
        #endregion

        #region Helpers

        
        /// <summary>
        /// Shared by both load paths: it recreates folderPath empty, unpacks into it and returns
        /// LoadRuleSet's result; any exception is logged and becomes false.
        /// </summary>
        private bool DoUnpackToFolderAndLoad(Guid organizationId, string folderPath, byte[] rulePackData, bool saveSourcesInMemory, bool parseRules)
        {
            try
            {

                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
                Directory.CreateDirectory(folderPath);
                ZipHelper.Unpack(rulePackData, folderPath);
                return RuleSetProcessor.LoadRuleSet(organizationId, folderPath, saveSourcesInMemory, parseRules);
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
        }

        private bool IsValidServer(RulesConfig rulesConfig, string serverVersion)
        {
            try
            {
                return new Version(rulesConfig.ServerVersion) <= new Version(serverVersion);
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Puts top-level files at the archive root and each immediate subdirectory under its own
        /// name, so the archive layout mirrors the folder; the archive is built in memory and
        /// returned as bytes.
        /// </summary>
        private byte[] ZipRulePack(string folderPath)
        {
            using (var zipFile = new ZipFile())
            {
                zipFile.CompressionLevel = CompressionLevel.BestCompression;
                zipFile.AddFiles(Directory.GetFiles(folderPath), string.Empty);
                var directories = Directory.GetDirectories(folderPath);
                foreach (var directory in directories)
                {
                    var folderName = Path.GetFileName(directory);
                    zipFile.AddDirectory(directory, folderName);
                }

                using (var memoryStream = new MemoryStream())
                {
                    zipFile.Save(memoryStream);
                    return memoryStream.ToArray();
                }
            }
           
        }

        #endregion
    }
}
