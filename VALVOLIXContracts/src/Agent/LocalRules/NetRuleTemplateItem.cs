/*
 * One network rule template entry: a MIME type and command tied to a template string and
 * description.
 */
namespace VALVOLIX.Contracts.Agent.LocalRules
{
    public class NetRuleTemplateItem
    {
        public string MimeType { get; set; }

        public string Command { get; set; }

        public string Template { get; set; }

        public string Description { get; set; }
    }
}
