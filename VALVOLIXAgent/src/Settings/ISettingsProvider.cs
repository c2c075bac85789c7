using System;

using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Enums;
using VALVOLIX.Common.ViPNet;

namespace VALVOLIX.Agent.Settings
{
    /// <summary>
    /// Интерфейс провайдера настроек Агента.
    /// </summary>
	public interface ISettingsProvider
	{
        /// <summary>
        /// Идентификатор Агента.
        /// </summary>
		Guid AgentId { get; }

        /// <summary>
        /// Имя наблюдателя, под которым Агент будет работать.
        /// </summary>
		string AgentWatcherName { get; }

        /// <summary>
        /// Количество потоков для анализа пакетов сетевого трафика.
        /// </summary>
		int AnalysisThreads { get; }

        /// <summary>
        /// Информация о текущей политике аудита.
        /// </summary>
		AuditPolicyInfo AuditPolicy { get; set; }

        /// <summary>
        /// Клиентский порт ClientPlus.
        /// </summary>
		int ClientPlusClientPort { get; }

        /// <summary>
        /// Идентификатор набора правил при работе Агента как ClientPlus.
        /// </summary>
        long ClientPlusRulesId { get; set; }

        /// <summary>
        /// Серверный порт ClientPlus.
        /// </summary>
        int ClientPlusServerPort { get; }

        /// <summary>
        /// Идентификатор подключения к Серверу.
        /// </summary>
		Guid ConnectionId { get; }

        /// <summary>
        /// Уровень критических тревог.
        /// </summary>
		int CriticalAlertLevel { get; set; }

        /// <summary>
        /// Полный путь к текущему пакету правил.
        /// </summary>
		string CurrentRulePackPath { get; }

        /// <summary>
        /// Задержка между моментом запуска Агента и отсылкой Серверу инициализирующего запроса.
        /// </summary>
		int DelayBeforeInitRequest { get; }

        /// <summary>
        /// Указывает, активирован ли Агент.
        /// </summary>
		bool IsActivated { get; set; }

		/// <summary>
		/// Indicates whether antivirus is activated for the Agent. It is a separate settable flag,
		/// declared alongside IsActivated rather than derived from it.
		/// </summary>
		bool IsAntivirusActivated { get; set; }

        /// <summary>
        /// Является ли Агент ClientPlus.
        /// </summary>
        bool IsClientPlus { get; }

        /// <summary>
        /// Ключ Агента для подключния к Серверу.
        /// </summary>
		string Key { get; set; }

        /// <summary>
        /// Имя компьютера.
        /// </summary>
		string MachineName { get; }

        /// <summary>
        /// Максимальное количество тревог, которое агент может сохранить в памяти.
        /// </summary>
		int MaxAlerts { get; }

        /// <summary>
        /// Указывает, нужно ли шифровать данные.
        /// </summary>
		bool NeedCrypt { get; }

        /// <summary>
        /// Сетевое имя Агента.
        /// </summary>
		string NetAgentName { get; }

        /// <summary>
        /// Сетевое расположение тревог.
        /// </summary>
		string NetAlertLocation { get; }

        /// <summary>
        /// Путь к файлу сетевой службы правил.
        /// </summary>
		string NetRuleServiceFilePath { get; }

        /// <summary>
        /// Идентификатор организации, в которой этот Агент зарегистрирован на Сервере.
        /// </summary>
		string OrganizationId { set; get; }

        /// <summary>
        /// Время обновления текущего пакета правил.
        /// </summary>
		DateTime RulePackUpdateTime { get; set; }

        /// <summary>
        /// Версия текущего набора правил.
        /// </summary>
		string RuleSetVersion { get; set; }

        /// <summary>
        /// Путь к корневой папке, в которой хранятся все пакеты правил.
        /// </summary>
		string RuleStoragePath { get; }

        /// <summary>
        /// Информация о настройках самоотчетов Агента.
        /// </summary>
		SelfReport SelfReport { get; }

        /// <summary>
        /// Период самотестирования Агента.
        /// </summary>
		int SelfTestPeriod { get; set; }

        /// <summary>
        /// Адрес Сервера.
        /// </summary>
		string ServerAddress { get; }

        /// <summary>
        /// Период опроса Сервера.
        /// </summary>
		int ServerPollPeriod { get; set; }

        /// <summary>
        /// Порт Сервера.
        /// </summary>
		int ServerPort { get; }

        /// <summary>
        /// Текущее состояние Агента.
        /// </summary>
		HostStatus Status { get; set; }

        /// <summary>
        /// Информация об этом компьютере в сети ViPNet.
        /// </summary>
		ViPNetSysInfo ViPNetSysInfo { get; set; }

        /// <summary>
        /// Получает путь к папке пакета правил для определенной версии набора правил.
        /// </summary>
        /// <param name="ruleSetVersion">Версия набора правил.</param>
        /// <returns>Путь к папке пакета правил.</returns>
		string GetRulePackPathForVersion(string ruleSetVersion);

        /// <summary>
        /// Получает путь к корневой папке Snort.
        /// </summary>
        /// <returns>Путь к папке.</returns>
		string GetSnortRootFolderPath();
	}
}
