namespace VALVOLIX.Agent.Plus
{
    /// <summary>
    /// Интерфейс для класса, который будет обрабатывать новые полученные правила.
    /// </summary>
    public interface INetRuleAggregator
    {
        /// <summary>
        /// Метод, отвечает за запись правил в драйвер 
        /// (если комплект правил получен, то он будет уже провалидирован).
        /// </summary>
        void WriteNewRules();
    }
}
