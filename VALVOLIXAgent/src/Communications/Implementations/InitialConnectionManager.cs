namespace VALVOLIX.Agent.Communications.Implementations
{
    using System;
    using Unity;

    using VALVOLIX.Agent.Helpers;
    using VALVOLIX.Agent.Properties;
    using VALVOLIX.Agent.Settings;

    using VALVOLIX.Common;
    using VALVOLIX.Common.Helpers.Implementations;
    using VALVOLIX.Common.Keys;

    using VALVOLIX.Contracts.Agent;

    /// <summary>
    /// Менеджер подключений для интеграции с ViPNet ARM.
    /// </summary>
    public class InitialConnectionManager : IInitialConnectionManager
    {
        #region Constants

        /// <summary>
        /// Серверный публичный ключ.
        /// Используется для того, чтобы закодировать данные и отправить на сервер.
        /// </summary>
        private const string ServerPublicKey = "<RSAKeyValue><Modulus>rrUC9k5+JN2pQI3QRarBrVPzahDUiTcHizIPscxjR/54EmkTHYJUswTvcmkNIxq80tv8AG8lRQKOB2xF/PhmKZKr1ZUvJwcC56NO/MnEtoR8lL5tQDwsoVDIoUR1BUKxUUUiSgBqaIEsIFDdxrLKSYogI2wKS9ocrU5IEtTHwIM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        #endregion

        #region Fields

        /// <summary>
        /// Приватный ключ.
        /// Нужен, чтобы расшифровать ответ сервера.
        /// </summary>
        private string privateKey;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Провайдер для работы с ключами.
        /// </summary>
        [Dependency]
        public IAsymmetricKeyManager AsymmetricKeyManager { get; set; }

        /// <summary>
        /// Возвращает провайдер настроек.
        /// </summary>
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Создать запрос на установку персонального подключения.
        /// </summary>
        /// <returns>Бинарный запрос.</returns>
        public byte[] CreateRequest()
        {
            // A new key pair is made for each request, and the private half is kept for
            // ProcessResponse. A second CreateRequest before the reply replaces it, so the earlier
            // reply can no longer be decrypted.
            var pair = AsymmetricKeyManager.CreateKeyPair();
            privateKey = pair.Item2;

            var loginData = UserLoginHelper.GetLastLogin();
            var requestInfo = new ConnectionRequest
                {
                    Id = SettingsProvider.ConnectionId,
                    HostName = SettingsProvider.MachineName,
                    PublicKey = pair.Item1,
                    OsVersion = SystemInfoHelper.GetOperationSystemName(),
                    Login = loginData.Item1,
                    OrganizationId = this.SettingsProvider.OrganizationId
                };
            var data = JsonTools.Encode(requestInfo, null);

            // The request JSON is encrypted with the server public key held in ServerPublicKey.
            var encryptedData = AsymmetricKeyManager.Encrypt(ServerPublicKey, data);

            // The frame is 16 Guid bytes, then 1 message-type byte, then the ciphertext. A
            // 128-byte ciphertext gives 145 bytes in total.
            var guidBytes = Guid.Empty.ToByteArray();
            var finalData = new byte[guidBytes.Length + 1 + encryptedData.Length];
            guidBytes.CopyTo(finalData, 0);
            finalData[guidBytes.Length] =
                (byte)HostMessageTypes.Connection;
            encryptedData.CopyTo(finalData, guidBytes.Length + 1);

            return finalData;
        }

        /// <summary>
        /// Обработать ответ на запрос установки подключения.
        /// </summary>
        /// <param name="data">Бинарный ответ.</param>
        /// <returns>Конфигурация.</returns>
        public HostConfig ProcessResponse(byte[] data)
        {
            // If decryption fails, or the JSON cannot be decoded, null is returned and no key is
            // stored.
            var input = AsymmetricKeyManager.Decrypt(privateKey, data);
            if (input == null)
            {
                return null;
            }

            var response = JsonTools.Decode<ConnectionResponse>(input, null);
            if (response == null)
            {
                return null;
            }

            // The symmetric key is stored before the config is returned. AgentHostKeyProvider
            // serves this key for the agent's own id.
            this.SettingsProvider.Key = response.Key;

            return response.Config;
        }

        #endregion
    }
}
