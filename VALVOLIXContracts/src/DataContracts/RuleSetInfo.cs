/*
 * Describes a rule set: version, name, issue date, state, owning organization, linked groups, host
 * usage figures, and one flag for each kind of control that it enables.
 */
using System;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{
    public class RuleSetInfo
    {
        /// <summary>
        /// Nullable, so null means no creation date has been set.
        /// </summary>
        public DateTime? ConfigRulesCreationDate { get; set; }
        /// <summary>
        /// Holds GroupInfo objects rather than bare ids, despite the property name.
        /// </summary>
        public List<GroupInfo> GroupIds { get; set; }
        public int HostsUsed { get; set; }
        public bool IsApplicationControlEnabled { get; set; }
        public bool IsCommandsEnabled { get; set; }
        public bool IsDecodersEnabled { get; set; }
        public bool IsEventLogEnabled { get; set; }
        public bool IsFileCheckerControlEnabled { get; set; }
        public bool IsFileHashControlEnabled { get; set; }
        public bool IsInstallAppEnabled { get; set; }
        public bool IsLocalRulesEnabled { get; set; }
        public bool IsNetRulesEnabled { get; set; }
        public bool IsProcessAnalysisEnabled { get; set; }
        public bool IsRegistryChangeControlEnabled { get; set; }
        public DateTime Issued { get; set; }
        public string Name { get; set; }
        public Guid OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public int ShouldBeUsed { get; set; }
        public RulePackStates State { get; set; }
        public int Version { get; set; }
    }
}
