namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Тип события для принудительного разрыва настройки
    /// </summary>
    public enum ForceLogoutType
    {
        /// <summary>
        /// Новый вход пользователя в соединении со старыми реквизитами
        /// </summary>
        NewLogon = 0,

        /// <summary>
        /// Удаление текущего пользователя
        /// </summary>
        DeleteUser = 1,

        /// <summary>
        /// Изменения текущего пользователя
        /// </summary>
        ChangeUser = 2
    }
}
