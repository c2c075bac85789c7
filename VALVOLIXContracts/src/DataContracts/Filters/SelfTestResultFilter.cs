/*
 * Filter with a single nullable organization id, which may be left unset.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    public sealed class SelfTestResultFilter
    {
        /// <summary>
        /// Организация
        /// </summary>
        public Guid? OrganizationId { get; set; }
    }
}
