/*
 * Holds a list of NetRuleTemplateItem entries that map MIME types and commands to templates.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VALVOLIX.Contracts.Agent.LocalRules
{
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class NetRuleTemplate
    {
        public List<NetRuleTemplateItem> Template { get; set; }
    }
}
