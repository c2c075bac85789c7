using System.Collections.Generic;
using System.Linq;
using VALVOLIX.Contracts.Agent.AuditPolicy;

namespace VALVOLIX.Common.Helpers
{
    /// <summary>
    /// Сравнение правил аудита файловой системы и реестра.
    /// </summary>
    public static class AuditPolicyHelper
    {
        public static bool IsEquals(FileSystemAudit first, FileSystemAudit second)
        {
            // Paths compare with ordinal, case-sensitive string equality.
            return first.ControledPath == second.ControledPath
                   && first.IncludeSubfolders == second.IncludeSubfolders
                   && SameStrings(first.ExceptionPaths, second.ExceptionPaths)
                   && SameItems(first.Items, second.Items);
        }

        public static bool IsEquals(RegistryAudit first, RegistryAudit second)
        {
            return first.ControledPath == second.ControledPath
                   && first.ApplianceMode == second.ApplianceMode
                   && SameStrings(first.ExceptionPaths, second.ExceptionPaths)
                   && SameItems(first.Items, second.Items);
        }

        private static bool SameStrings(List<string> first, List<string> second)
        {
            // Order does not matter and null equals an empty list, but duplicates count: ["a",
            // "a"] differs from ["a"].
            return (first ?? new List<string>()).OrderBy(x => x).SequenceEqual((second ?? new List<string>()).OrderBy(x => x));
        }

        private static bool SameItems(List<AuditPolicyItem> first, List<AuditPolicyItem> second)
        {
            // Items are equal when their Type:Succeed:Denied keys match as multisets, whatever the
            // order.
            return SameStrings(first?.Select(x => x.Type + ":" + x.Succeed + ":" + x.Denied).ToList(),
                second?.Select(x => x.Type + ":" + x.Succeed + ":" + x.Denied).ToList());
        }
    }
}
