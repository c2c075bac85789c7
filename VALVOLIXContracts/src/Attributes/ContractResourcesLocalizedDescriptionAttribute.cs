using Helpers.Attributes;
using VALVOLIX.L10n.Properties;

namespace VALVOLIX.Contracts.Attributes
{
    /// <summary>
    /// Локализованное описание, использующее ресурсы из проекта Contracts
    /// </summary>
    public sealed class ContractResourcesLocalizedDescriptionAttribute : LocalizedDescriptionAttribute
    {
        /// <summary>
        /// Поставщик локализованного текста
        /// </summary>
        /// <param name="resourceKey"></param>
        public ContractResourcesLocalizedDescriptionAttribute(string resourceKey)
            : base(resourceKey, typeof(Resources))
        { }
    }
}
