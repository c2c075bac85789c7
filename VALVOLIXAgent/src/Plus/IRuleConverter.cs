namespace VALVOLIX.Agent.Plus
{
    using System.Collections.Generic;

    using VALVOLIX.Contracts.Agent.LocalRules;
    using VALVOLIX.Contracts.DataContracts;

    /// <summary>
    /// Turns XML rule text and a NetRuleTemplate into NetRuleInfo, the same type GetClientRules
    /// returns.
    /// </summary>
    public interface IRuleConverter
    {
        /// <summary>
        /// Метод получения результатов преобразования.
        /// </summary>
        /// <param name="xmlRules">Правила в виде XML.</param>
        /// <param name="ruleTemplate">Шаблон для получения правил.</param>
        /// <returns>Результат преобразования (правила, которые получились).</returns>
        IEnumerable<NetRuleInfo> Convert(string xmlRules, NetRuleTemplate ruleTemplate);
    }
}
