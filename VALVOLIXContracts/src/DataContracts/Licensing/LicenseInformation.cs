/*
 * Stores license state, limits and key dates, and answers date-based questions about them. Each
 * check takes an optional date that GetDate turns into today when it is missing. IsStillValid
 * accepts either an activated, valid license or a not-activated one inside its activation-free
 * window. CanAddAgents, CanUpdateRules and GetMaxAgentCount build on it, adding agent counts or
 * the rule-update expiry.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    using System;
    using Enums;

    public class LicenseInformation
    {
        public DateTime ActivationFreeExpiredDate { get; set; }

        public DateTime CreationDate { get; set; }

        public string CurrentServerVersion { get; set; }

        public DateTime? ExpiredDate { get; set; }

        public string Id { get; set; }

        public bool IsComputerCodeChanged { get; set; }

        public bool IsExpired { get; set; }

        public bool IsProductVersionInvalid { get; set; }

        public string Issuer { get; set; }

        public bool IsSystem { get; set; } = true;

        public bool IsValid { get; set; }

        public int MaxAgentCount { get; set; }

        public string MaxVersion { get; set; }

        public string Owner { get; set; }
        
        public DateTime RulesLastUpdated { get; set; }

        public string SerialNumber { get; set; }

        public LicenseState State { get; set; }

        public DateTime UpdateRulesExpiredDate { get; set; }

        public int UsedAgentCount { get; set; }


        public bool CanAddAgents(int count = 1, DateTime? date = null)
        {
            var now = GetDate(date);

            // Example: with MaxAgentCount 10 and UsedAgentCount 8, count 2 passes (8 + 2 = 10) and
            // count 3 fails (11 > 10).
            return IsStillValid(now) &&
                   MaxAgentCount >= UsedAgentCount + count;
        }

        public bool CanUpdateRules(DateTime? date = null)
        {
            var now = GetDate(date);

            // The comparison is strict, so on UpdateRulesExpiredDate itself rule updates are
            // already refused.
            return IsStillValid(now) &&
                   now < UpdateRulesExpiredDate;
        }

        public int GetDaysTillActivationFreePeriodExpired(DateTime? date = null)
        {
            var now = GetDate(date);

            // The cast truncates toward zero: 1.9 days left gives 1, and -0.5 gives 0, so a period
            // that ended within the last day still reads as 0; earlier dates give negative values.
            return (int) ActivationFreeExpiredDate.Subtract(now).TotalDays;
        }

        public int GetDaysTillUpdateRulesExpired(DateTime? date = null)
        {
            var now = GetDate(date);

            return (int) UpdateRulesExpiredDate.Subtract(now).TotalDays;
        }

        public int GetFreeAgentCount()
        {
            var count = MaxAgentCount - UsedAgentCount;

            // Clamped at zero when more agents are used than allowed, e.g. max 5 and used 7 gives
            // 0 rather than -2.
            return count > 0 ? count : 0;
        }

        public int GetMaxAgentCount(DateTime? date = null)
        {
            var now = GetDate(date);

            // An invalid or lapsed license reports zero capacity instead of the stored
            // MaxAgentCount.
            if (!IsStillValid(now))
            {
                return 0;
            }

            return MaxAgentCount;
        }

        public bool IsEmpty()
        {
            return State == LicenseState.None ||
                   State == LicenseState.Undefined;
        }

        public bool IsStillActivationFreePeriod(DateTime? date = null)
        {
            var now = GetDate(date);

            // The window is half-open: it includes CreationDate and excludes
            // ActivationFreeExpiredDate.
            return State == LicenseState.NotActivated &&
                   CreationDate <= now && now < ActivationFreeExpiredDate;
        }

        public bool IsStillValid(DateTime? date = null)
        {
            var now = GetDate(date);

            // && binds tighter than ||, so this reads (IsValid and Activated) or inside the
            // activation-free period; the second case does not look at IsValid.
            return IsValid && State == LicenseState.Activated ||
                   IsStillActivationFreePeriod(now);
        }


        private DateTime GetDate(DateTime? date)
        {
            // DateTime.Today carries no time of day, so the default comparisons use midnight of
            // the current local day.
            return date ?? DateTime.Today;
        }
    }
}
