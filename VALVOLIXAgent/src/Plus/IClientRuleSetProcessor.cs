namespace VALVOLIX.Agent.Plus
{
    using System.Collections.Generic;

    using VALVOLIX.Contracts.DataContracts;

    /// <summary>
    /// Интерфейс класса, который будет организовывать взаимодействие с класссами, работающими сдример.
    /// </summary>
    public interface IClientRuleSetProcessor
    {
        /// <summary>
        /// Rules come back as NetRuleInfo but are changed as a string together with a code.
        /// </summary>
        IEnumerable<NetRuleInfo> GetClientRules();

        /// <summary>
        /// Изменения правил сетевого трафика на рабочей станции.
        /// </summary>
        /// <param name="rules">Списко правил.</param>
        void ChangeClientRules(string rules, long code);

        /// <summary>
        /// Подписка на изменения правил сетевого трафика на клиенте.
        /// </summary>
        void SubscribeForChanges(System.Action ruleSetChangedCallback);

        /// <summary>
        /// Antivirus events are returned as a list of plain strings.
        /// </summary>
        List<string> GetAntivirusEventList();
    }
}
