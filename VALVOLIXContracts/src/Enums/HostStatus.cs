namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Статусные состояния узла
    /// </summary>
    public enum HostStatus
    {
        /// <summary>
        /// Неизвестное состояние
        /// </summary>
        None = 0,

        /// <summary>
        /// Узел подключен и работает
        /// </summary>
        Active = 1,

        /// <summary>
        /// Узел подключился с новыми учетными данными
        /// </summary>
        Request = 2,

        /// <summary>
        /// Учетная запись узла деактивирована
        /// </summary>
        Suspend = 3,

        /// <summary>
        /// Учетная запись узла была удалена
        /// </summary>
        Delete = 4
    }
}
