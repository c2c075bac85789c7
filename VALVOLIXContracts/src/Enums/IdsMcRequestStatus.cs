using System.ComponentModel;
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Registered through BlackList are distinct bits (1, 2, 4, 8, 16), though the enum has no
    /// [Flags]. Error is -1, which has every bit set, so test it by equality, never by bit mask.
    /// </summary>
    public enum IdsMcRequestStatus
    {
        /// <summary>
        /// Ошибка при переводе в состояние.
        /// </summary>
        [ContractResourcesLocalizedDescription("Error_IdsMcRequestStatus")]
        Error = -1,

        /// <summary>
        /// Запрос не отправлен.
        /// </summary>
        [Description("Запрос не отправлен.")]
        [ContractResourcesLocalizedDescription("NotSent_IdsMcRequestStatus")]
        NotSent = 0,

        /// <summary>
        /// Запрос отправлен.
        /// </summary>
        [ContractResourcesLocalizedDescription("Registered_IdsMcRequestStatus")]
        Registered = 1,

        /// <summary>
        /// Одобрен администратором ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("Approved_IdsMcRequestStatus")]
        Approved = 2,

        /// <summary>
        /// Получен сертификат ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("CertificateReleased_IdsMcRequestStatus")]
        CertificateReleased = 4,

        /// <summary>
        /// Запрос отклонен администратором ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("Rejected_IdsMcRequestStatus")]
        Rejected = 8,

        /// <summary>
        /// Реквизиты Системы отклонены подсистемой учета узлов (ОУУ) на основании информации об отзыве сертификата ФСТЭК, либо отказа в выдаче сертификата.
        /// </summary>
        [ContractResourcesLocalizedDescription("BlackList_IdsMcRequestStatus")]
        BlackList = 16
    }
}
