using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Values 0 to 4 are sequential, not bits. Every resource key ends in
    /// "_IdsMcConnectionStatuss", and lookups use that exact spelling.
    /// </summary>
    public enum IdsMcConnectionStatus
    {
        /// <summary>
        /// Запрос не отправлен.
        /// </summary>
        [ContractResourcesLocalizedDescription("RequestNotSent_IdsMcConnectionStatuss")]
        RequestNotSent = 0,

        /// <summary>
        /// Запрос отправлен.
        /// </summary>
        [ContractResourcesLocalizedDescription("RequestSent_IdsMcConnectionStatuss")]
        RequestSent = 1,

        /// <summary>
        /// Запрос отклонен администратором ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("RequestRejected_IdsMcConnectionStatuss")]
        RequestRejected = 2,

        /// <summary>
        /// Одобрен администратором ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("ManagmentApproved_IdsMcConnectionStatuss")]
        ManagmentApproved = 3,

        /// <summary>
        /// Неопознанная ошибка в процессе регистрации.
        /// </summary>
        [ContractResourcesLocalizedDescription("RequestError_IdsMcConnectionStatuss")]
        RequestError = 4
    }
}
