using System;
using System.Xml.Linq;

namespace VALVOLIX.Analyzer.Parsers.Implementations
{
    /// <summary>
    /// Builds the agent's local XML configuration from a LinuxConfigInfo. The children appear in
    /// the output in the order they are added here.
    /// </summary>
    public class LinuxLocalConfigCreator
    {
        public string Create(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement local = new XElement("local_config");
            local.Add(GetGlobal(config));
            local.Add(GetSysCheck(config));
            local.Add(GetActiveResponse(config));
            local.Add(GetRules(config));
            local.Add(GetAlerts(config));
            // Log file entries are written only when the section exists, is enabled and has a
            // list. Otherwise no localfile element appears at all.
            if (config.LocalFiles != null && config.LocalFiles.Enabled && config.LocalFiles.Info != null)
            {
                foreach (var localFile in config.LocalFiles.Info)
                {
                    local.Add(GetLocalFile(localFile));
                }
            }
            return local.ToString();
        }

        private XElement GetActiveResponse(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement result = new XElement("active-response");
            result.Add(new XElement("disabled", "yes"));
            return result;
        }

        private XElement GetGlobal(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement result = new XElement("global");
            result.Add(new XElement("jsonout_output", "yes"));
            return result;
        }

        private XElement GetSysCheck(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement result = new XElement("syscheck");
            // Without file settings, an empty syscheck element is still written.
            if (config.Files == null)
            {
                return result;
            }
            result.Add(new XElement("frequency", config.Files.Period));
            result.Add(new XElement("auto_ignore", "no"));
            result.Add(new XElement("alert_new_files", "yes"));
            foreach (var folder in config.Files.Folders)
            {
                XElement dir = new XElement("directories", folder.Path);
                dir.Add(new XAttribute("check_sha1sum", "yes"));
                result.Add(dir);
            }
            return result;
        }

        private XElement GetRules(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement ruleDir = new XElement("rule_dir", "etc/rules");
            // Only rule files whose names end in .xml are meant to be picked up from etc/rules.
            ruleDir.Add(new XAttribute("pattern", ".xml$"));
            return new XElement("rules", ruleDir);
        }

        private XElement GetAlerts(Contracts.DataContracts.LinuxConfigInfo config)
        {
            XElement level = new XElement("log_alert_level", 1);
            return new XElement("alerts", level);
        }

        private XElement GetLocalFile(Contracts.DataContracts.LinuxLogFileInfo logFile)
        {
            XElement localFileElement = new XElement("localfile");
            // A blank or whitespace format falls back to syslog.
            localFileElement.Add(new XElement("log_format", String.IsNullOrWhiteSpace(logFile.Format) ? "syslog" : logFile.Format));
            localFileElement.Add(new XElement("location", logFile.Path));
            return localFileElement;
        }
    }
}
