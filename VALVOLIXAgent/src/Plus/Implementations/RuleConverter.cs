namespace VALVOLIX.Agent.Plus.Implementations
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Contracts.Agent.LocalRules;
    using VALVOLIX.Contracts.DataContracts;

    using NLog;

    using Unity;

    /// <summary>
    /// Преобразует политику VPN-клиента в сетевые правила сенсора.
    /// Политика: корневой элемент Rules с элементами ClientRule, поля которых названы как свойства ClientRule.
    /// Правило получается из элемента шаблона с тем же MimeType и Command: в его тексте {Поле} заменяется
    /// значением поля правила, {Description} - описанием элемента шаблона.
    /// </summary>
    public class RuleConverter : IRuleConverter
    {
        private static readonly XmlSerializer PolicySerializer = new XmlSerializer(typeof(List<ClientRule>), new XmlRootAttribute("Rules"));

        private readonly Logger log = LogManager.GetLogger(typeof(RuleConverter).ToString());

        [Dependency]
        public INetRulesParser NetRulesParser { get; set; }

        public IEnumerable<NetRuleInfo> Convert(string xmlRules, NetRuleTemplate ruleTemplate)
        {
            List<ClientRule> clientRules;
            using (var reader = new StringReader(xmlRules))
            {
                clientRules = (List<ClientRule>)PolicySerializer.Deserialize(reader);
            }

            var result = new List<NetRuleInfo>();
            foreach (var clientRule in clientRules)
            {
                var item = ruleTemplate.Template.FirstOrDefault(x => x.MimeType == clientRule.MimeType && x.Command == clientRule.Comand);
                var netRule = item == null ? null : this.NetRulesParser.ParseLine(Fill(item, clientRule));
                if (netRule == null)
                {
                    // A rule without a template of its kind, or whose filled text is no sensor rule, is left out.
                    this.log.Warn("Client rule '{0}' ({1}, {2}) is not converted.", clientRule.Id, clientRule.MimeType, clientRule.Comand);
                    continue;
                }

                result.Add(netRule);
            }

            return result;
        }

        private static string Fill(NetRuleTemplateItem item, ClientRule clientRule)
        {
            var text = item.Template.Replace("{Description}", item.Description);
            return typeof(ClientRule).GetProperties()
                .Aggregate(text, (current, property) => current.Replace("{" + property.Name + "}", (string)property.GetValue(clientRule) ?? string.Empty));
        }
    }
}
