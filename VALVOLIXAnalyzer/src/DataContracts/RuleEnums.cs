/*
 * Declares the kinds of rule detail entries and the rule severity levels.
 */
namespace VALVOLIX.Analyzer.DataContracts
{
    public enum RuleInfoDetailTypes
    {
        Text = 0,
        Link = 1,
        Cve = 2,
        Osvdb = 3,
        BugTrack = 4
    }

    public enum RuleLevels
    {
        /// <summary>
        /// Levels run from 0 to 15 with no gaps, so they can be compared and stored as plain
        /// numbers.
        /// </summary>
        Ignored = 0,
        None = 1,
        SystemLowPriorityNotification = 2,
        SuccessfulAuthorizedEvents = 3,
        SystemLowPriorityError = 4,
        UserGeneratedError = 5,
        LowRelevanceAttack = 6,
        BadWordMatching = 7,
        FirstTimeSeen = 8,
        ErrorFromInvalidSource = 9,
        MultipleUserGeneratedErrors = 10,
        IntegrityCheckingWarning = 11,
        HighImportancyEvent = 12,
        UnusualErrorHighImportance = 13,
        HighImportanceSecurityEvent = 14,
        SevereAttack = 15
    }
}
