namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    ///     Содержит информацию об элементе заключенном в
    ///     <decoder></decoder>
    ///     <rule></rule>
    /// </summary>
    public class RuleInfoDetail
    {
        /// <summary>
        /// Data starts as null and Type at its default value until they are set.
        /// </summary>
        public string Data { get; set; }

        public RuleInfoDetailTypes Type { get; set; }
    }
}
