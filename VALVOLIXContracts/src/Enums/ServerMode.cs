namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Режим сервера 
    /// </summary>
    public enum ServerMode
    {
        /// <summary>
        /// Стандартный однотенантный
        /// </summary>
        Standalone = 0,

        /// <summary>
        /// Мультитенантный
        /// </summary>
        Multitenancy = 1
    }
}
