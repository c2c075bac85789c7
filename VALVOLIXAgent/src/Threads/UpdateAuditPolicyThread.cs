using System;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Common.Threads.Implementations;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Threads
{
    /// <summary>
    /// One-shot thread: applies the audit policy at most once, then stops itself.
    /// </summary>
    public class UpdateAuditPolicyThread : ThreadBase
    {
        private readonly Logger log = LogManager.GetLogger(typeof (UpdateAuditPolicyThread).ToString());

        [Dependency]
        public IPolicyProcessor PolicyProcessor { get; set; }

        [Dependency]
        public IPolicySyncProcessor PolicySyncProcessor { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        protected override void DoInit()
        {
            // Zero period, so the single run starts without delay.
            Period = TimeSpan.Zero;
        }

        protected override bool DoWork()
        {
            ApplyPoliciesIfNecessary();
            Stop();
            return false;
        }

        private void ApplyPoliciesIfNecessary()
        {
            var newAuditPolicy = SettingsProvider.AuditPolicy;

            // No policy configured: nothing is applied.
            if (newAuditPolicy == null)
            {
                return;
            }

            var isChanged = PolicySyncProcessor.IsChanged(newAuditPolicy);

            if (!isChanged)
            {
                log.Info("Policies have not changed.");
                return;
            }

            log.Info("Policies have changed. Apply policies.");
            // Applied only when the sync processor reports a difference from the current policy.
            PolicyProcessor.Apply(null, newAuditPolicy);
        }
    }
}
