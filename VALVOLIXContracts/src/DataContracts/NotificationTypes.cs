namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Тип уведомления
    /// </summary>
    public enum NotificationTypes
    {
        /// <summary>
        /// Уведомления выключены 
        /// </summary>
        No = 0,

        /// <summary>
        /// Уведомление отправлено по SMS
        /// </summary>
        Sms = 1,

        /// <summary>
        /// Уведомление отправлено по E-mail
        /// </summary>
        Email = 2
    }
}
