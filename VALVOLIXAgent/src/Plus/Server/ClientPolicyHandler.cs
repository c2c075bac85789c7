using System;
using Helpers.Utils.Xml;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Agent.Plus.Server
{
    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Common.Helpers;
    using VALVOLIX.Contracts.Agent.LocalRules;
    using VALVOLIX.Agent.Watcher;

    using NLog;

    using Unity;

    using Thrift.Server;

    using ThriftPipes;

    using ValvoLix.Agent.DpiSubsystem;
    using VALVOLIX.Common.Threads.Implementations;

    using global::Helpers.Utils;

    public class ClientPolicyHandler : DpiSubsystem.ISync
    {
        private readonly Logger log = LogManager.GetLogger(typeof(ClientPolicyHandler).ToString());

        [Dependency]
        public IClientRuleSetProcessor ClientRuleSetProcessor { get; set; } 

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        public long GetActivePolicy()
        {
            // A negative id means no client policy has been applied yet. The client receives this
            // as NoActivePolicyError, not as an id.
            if (SettingsProvider.ClientPlusRulesId < 0)
            {
                throw new NoActivePolicyError();
            }

            return SettingsProvider.ClientPlusRulesId;
        }

        public void SetPolicy(string policy, long id)
        {
            try
            {
                // Failures are logged and swallowed, so the client gets no error when a policy
                // fails to convert or save.
                ClientRuleSetProcessor.ChangeClientRules(policy, id);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }
    }
}
