namespace VALVOLIX.Agent.Keys.Implementations
{
    using System;

    using Unity;

    using VALVOLIX.Common.Keys;

    using VALVOLIX.Agent.Settings;

    /// <summary>
    /// Ключ Хоста, для текущего Агента.
    /// </summary>
    public class AgentHostKeyProvider : IHostKeyProvider
    {
        #region Dependency properties

        /// <summary>
        /// Провайдер настроек.
        /// </summary>
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Получаем ключ по идентификатору.
        /// </summary>
        /// <param name="id">
        /// Идентификатор.
        /// </param>
        /// <param name="needCrypt">
        /// Симметрично кодированный.
        /// </param>
        /// <returns>
        /// Ключ.
        /// </returns>
        public string GetById(Guid id, bool needCrypt)
        {
            // The stored key is returned only for this agent's own id. Any other id gets
            // string.Empty. needCrypt is not used.
            return this.SettingsProvider.AgentId != id ? string.Empty : this.SettingsProvider.Key;
        }

        #endregion
    }
}
