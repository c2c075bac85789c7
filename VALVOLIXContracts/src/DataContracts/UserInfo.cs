/*
 * User account record: id, login, name, password and a flags-based role from which read-only
 * status and single roles are derived.
 */
using VALVOLIX.Contracts.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVOLIX.Contracts.DataContracts
{
    public class UserInfo
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Derived from the role: any role containing the AdminIdsMc bit is read-only.
        /// </summary>
        public bool ReadOnly => Role.HasFlag(UserRoles.AdminIdsMc);
        public UserRoles Role { get; set; }


        public IEnumerable<UserRoles> GetRoles()
        {
            // Splits Role into defined enum values: each positive value whose bits are all set in
            // Role is returned. For example, Role 5 yields 1 and 4 when those are defined. Zero
            // values such as None never appear, and a defined combined value is returned as well
            // when all of its bits are present.
            return Enum.GetValues(typeof(UserRoles))
                .Cast<int>()
                .Where(f => f > 0 && ( f & (int)Role ) == f)
                .Cast<UserRoles>()
                .ToList();
        }
    }
}
