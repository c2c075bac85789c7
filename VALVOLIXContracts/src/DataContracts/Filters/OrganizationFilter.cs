/*
 * Filter carrying only a name string; it has no organization field.
 */
namespace VALVOLIX.Contracts.DataContracts.Filters
{
    public sealed class OrganizationFilter
    {
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }
    }
}
