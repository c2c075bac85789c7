namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// User filter by name and roles; both stay null unless set.
    /// </summary>
    public class UserFilter
    {
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Роли
        /// </summary>
        public UserRoles[] Roles { get; set; }
    }
}
