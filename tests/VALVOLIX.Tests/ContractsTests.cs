using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.Contracts.DataContracts.IdsMc;
using VALVOLIX.Contracts.DataContracts.Licensing;
using VALVOLIX.Contracts.Enums;
using VALVOLIX.Contracts.Extensions;
using Xunit;

namespace VALVOLIX.Tests
{
    public class SelfReportTests
    {
        [Fact]
        public void GetIsNullUntilSomethingIsNew_ThenAppendsWatcherEventsToTheSetReport()
        {
            var selfReport = new SelfReport();
            // Nothing has been set yet, so there is nothing to report.
            Assert.Null(selfReport.Get());

            selfReport.Set(new List<string> { "version" });
            // A whitespace-only watcher event is dropped, and a real one is appended after the set
            // lines.
            selfReport.AgentWatcherStateChange("  ");
            selfReport.AgentWatcherStateChange("restored");
            Assert.Equal(new[] { "version", "restored" }, selfReport.Get());
            // Get does not consume the report: a second call returns the same lines.
            Assert.Equal(new[] { "version", "restored" }, selfReport.Get());

            // Reset to a past moment leaves the report available, while one in the future makes
            // Get return null.
            selfReport.Reset(DateTime.Now.AddMinutes(-1));
            Assert.NotNull(selfReport.Get());
            selfReport.Reset(DateTime.Now.AddMinutes(1));
            Assert.Null(selfReport.Get());
        }
    }

    public class DataContractTests
    {
        /// <summary>
        /// Writes and reads with the same DataContractSerializer, so a member not serialized comes
        /// back at its default.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void HostActivityAndFileDataReachTheOtherSide()
        {
            Assert.True(RoundTrip(new HostInfo { IsActive = true }).IsActive);
            Assert.Equal(new byte[] { 1, 2, 3 }, RoundTrip(new WriteToFileRequest { FileName = "a", Data = new byte[] { 1, 2, 3 } }).Data);
        }
    }

    public class LicenseTests
    {
        /// <summary>
        /// Fixed reference day. Every date in License() is an offset from it.
        /// </summary>
        private static readonly DateTime Today = new DateTime(2026, 6, 1);

        private static LicenseInformation License(LicenseState state, bool valid = true) => new LicenseInformation
        {
            State = state,
            IsValid = valid,
            CreationDate = Today.AddDays(-10),
            ActivationFreeExpiredDate = Today.AddDays(5),
            UpdateRulesExpiredDate = Today.AddDays(1),
            MaxAgentCount = 2,
            UsedAgentCount = 1
        };

        [Fact]
        public void ValidityFollowsStateFreePeriodAndLimits()
        {
            var activated = License(LicenseState.Activated);
            Assert.True(activated.IsStillValid(Today));
            Assert.True(activated.CanAddAgents(1, Today));
            // MaxAgentCount 2 with 1 used: one more agent fits, two do not.
            Assert.False(activated.CanAddAgents(2, Today));
            Assert.True(activated.CanUpdateRules(Today));
            // UpdateRulesExpiredDate is Today+1, and on that day rule updates are no longer
            // allowed.
            Assert.False(activated.CanUpdateRules(Today.AddDays(1)));
            Assert.False(License(LicenseState.Activated, valid: false).IsStillValid(Today));

            var notActivated = License(LicenseState.NotActivated, valid: false);
            // A NotActivated license is valid during the free period even with IsValid false. From
            // the free period's end date (Today+5) it is invalid and allows 0 agents.
            Assert.True(notActivated.IsStillValid(Today));
            Assert.False(notActivated.IsStillValid(Today.AddDays(5)));
            Assert.Equal(0, notActivated.GetMaxAgentCount(Today.AddDays(5)));

            // State None counts as empty and is never valid.
            Assert.True(License(LicenseState.None).IsEmpty());
            Assert.False(License(LicenseState.None).IsStillValid(Today));
        }

        [Fact]
        public void ValidationStatesCombineBaseStateWithFlags()
        {
            var activated = License(LicenseState.Activated);
            Assert.Equal(ValidationLicenseStates.Activated, activated.GetValidationStates());

            Assert.Equal(ValidationLicenseStates.Undefined, License(LicenseState.None).GetValidationStates());
            Assert.Equal(ValidationLicenseStates.Invalid, License(LicenseState.Invalid).GetValidationStates());

            var notActivated = License(LicenseState.NotActivated);
            // DateTime.Today here because the parameterless GetValidationStates compares with the
            // current date, not the fixed Today.
            notActivated.ActivationFreeExpiredDate = DateTime.Today.AddDays(1);
            notActivated.CreationDate = DateTime.Today;
            Assert.Equal(ValidationLicenseStates.ActivationFreePeriod, notActivated.GetValidationStates());
            notActivated.ActivationFreeExpiredDate = DateTime.Today;
            Assert.Equal(ValidationLicenseStates.NotActivated, notActivated.GetValidationStates());

            activated.IsExpired = true;
            activated.UsedAgentCount = 3;
            activated.ExpiredDate = Today;
            // Flags add to the base state: Expired from IsExpired, and AgentsExceeded because 3
            // used is more than the max of 2.
            Assert.Equal(ValidationLicenseStates.Activated | ValidationLicenseStates.Expired | ValidationLicenseStates.AgentsExceeded,
                activated.GetValidationStates(Today));
            // With ExpiredDate = Today, both a later date and a null date add OrganizationExpired.
            Assert.True(activated.GetValidationStates(Today.AddDays(1)).HasFlag(ValidationLicenseStates.OrganizationExpired));
            Assert.True(activated.GetValidationStates(null).HasFlag(ValidationLicenseStates.OrganizationExpired));
        }
    }
}
