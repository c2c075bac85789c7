using System;

namespace VALVOLIX.Contracts.Constants
{
    /// <summary>
    /// Константы, используемые в проекте Contracts
    /// </summary>
    public class ContractConstants
    {
        /// <summary>
        /// Локальный ИП(имя) машины, на которой установлена серверная часть
        /// </summary>
        public const string LocalHostName = "localhost";

        /// <summary>
        /// Отображаемое имя серверной части
        /// </summary>
        public const string ServerDisplayName = "ViPNet IDS HS Server";

        /// <summary>
        /// Идентификатор системного пользователя
        /// </summary>
        public const Int32 SystemUserId = 0;

        /// <summary>
        /// Идентификатор неизвестного пользователя
        /// </summary>
        public const Int32 UnknownUserId = -1;
    }
}
