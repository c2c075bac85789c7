using System;
using System.ComponentModel;
using System.Linq;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Common.Extensions
{
    /// <summary>
    /// Значения атрибутов, которыми помечены члены перечислений.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// [Category] of the member, or its name when it has none.
        /// </summary>
        public static string GetCategory(this Enum value)
        {
            var attribute = GetAttribute<CategoryAttribute>(value);
            return attribute != null ? attribute.Category : value.ToString();
        }

        /// <summary>
        /// [MinSig] of the member; one without it gets int.MaxValue, so it matches no sig.
        /// </summary>
        public static int GetMinSig(this Enum value)
        {
            var attribute = GetAttribute<MinSigAttribute>(value);
            return attribute != null ? attribute.Value : int.MaxValue;
        }

        /// <summary>
        /// [MaxSig] of the member; one without it gets int.MinValue, so it matches no sig.
        /// </summary>
        public static int GetMaxSig(this Enum value)
        {
            var attribute = GetAttribute<MaxSigAttribute>(value);
            return attribute != null ? attribute.Value : int.MinValue;
        }

        private static T GetAttribute<T>(Enum value) where T : Attribute
        {
            var member = value.GetType().GetField(value.ToString());
            return member == null ? null : member.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }
    }
}
