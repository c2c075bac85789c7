using System.ComponentModel;
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Метод мониторинга
    /// </summary>
    public enum MonitoringMethod
    {
        /// <summary>
        /// Неизвестный метод мониторинга
        /// </summary>
        [ContractResourcesLocalizedDescription("Unknown_MonitoringMethod")]
        Unknown = 0,
        
        #region LocalAgentRules

        /// <summary>
        /// Локальные правила: группа
        /// </summary>
        [MinSig(1)]
        [MaxSig(99999)]
        [ContractResourcesLocalizedDescription("LocalAgentRules_MonitoringMethod")]
        [Category("LocalAgentRules")]
        LocalAgentRules = 1,

        #endregion

        #region RegeditControl

        /// <summary>
        /// Контроль реестра
        /// </summary>
        [MinSig(100000)]
        [MaxSig(199999)]
        [ContractResourcesLocalizedDescription("RegeditControl_MonitoringMethod")]
        [Category("RegeditControl")]
        RegeditControl = 2,

        #endregion

        #region FileControl

        /// <summary>
        /// Контроль файлов
        /// </summary>
        [MinSig(200000)]
        [MaxSig(299999)] 
        [ContractResourcesLocalizedDescription("FileControl_MonitoringMethod")]
        [Category("FileControl")]
        FileControl = 3,

        #endregion

        #region ProcessControl

        /// <summary>
        /// Контроль процессов
        /// </summary>
        [MinSig(300000)]
        [MaxSig(399999)] 
        [ContractResourcesLocalizedDescription("ProcessControl_MonitoringMethod")]
        [Category("ProcessControl")]
        ProcessControl = 4,

        #endregion

        #region SystemActivity

        /// <summary>
        /// Общие события
        /// </summary>
        [MinSig(400000)]
        [MaxSig(499999)] 
        [ContractResourcesLocalizedDescription("SystemActivity_MonitoringMethod")]
        [Category("SystemActivity")]
        SystemActivity = 5,

        #endregion

        #region LoginControl

        /// <summary>
        /// Контроль входа пользователей
        /// </summary>
        [MinSig(500000)]
        [MaxSig(599999)] 
        [ContractResourcesLocalizedDescription("LoginControl_MonitoringMethod")]
        [Category("LoginControl")]
        LoginControl = 6,

        #endregion

        #region UserChangesControl

        /// <summary>
        /// Контроль действий пользователей
        /// </summary>
        [MinSig(600000)]
        [MaxSig(699999)] 
        [ContractResourcesLocalizedDescription("UserChangesControl_MonitoringMethod")]
        [Category("UserChangesControl")]
        UserChangesControl = 7,

        #endregion

        #region CommandControl

        /// <summary>
        /// Команды для узлов
        /// </summary>
        [MinSig(700000)]
        [MaxSig(749999)] 
        [ContractResourcesLocalizedDescription("CommandControl_MonitoringMethod")]
        [Category("CommandControl")]
        CommandControl = 8,

        #endregion

        #region InstallAppControl

        /// <summary>
        /// Установка/удаление приложений
        /// </summary>
        [MinSig(750000)]
        [MaxSig(789999)] 
        [ContractResourcesLocalizedDescription("InstallAppControl_MonitoringMethod")]
        [Category("InstallAppControl")]
        InstallAppControl = 9,

        #endregion

        #region FileHashControl

        /// <summary>
        /// Контроль хеша файлов
        /// </summary>
        [MinSig(790000)]
        [MaxSig(799999)]
        [ContractResourcesLocalizedDescription("FileHashControl_MonitoringMethod")]
        [Category("FileHashControl")]
        FileHashControl = 12,

        #endregion

        #region AppControl

        /// <summary>
        /// Контроль приложений
        /// </summary>
        [MinSig(800000)]
        [MaxSig(999999)]
        [ContractResourcesLocalizedDescription("AppControl_MonitoringMethod")]
        [Category("AppControl")]
        AppControl = 10,

        #endregion

        #region NetAgentRules

        /// <summary>
        /// Сетевые правила: наборы
        /// </summary>
        [MinSig(2000000)]
        [MaxSig(4000000)]
        [ContractResourcesLocalizedDescription("NetAgentRules_MonitoringMethod")]
        [Category("NetAgentRules")]
        NetAgentRules = 11,

        #endregion

        #region Without a sig range

        /// <summary>
        /// Контроль приложений: библиотеки
        /// </summary>
        [Category("AppControl")]
        ApplicationControlLibraries = 13,

        /// <summary>
        /// Контроль приложений: службы
        /// </summary>
        [Category("AppControl")]
        ApplicationControlServices = 14,

        /// <summary>
        /// Контроль конфигурации оборудования
        /// </summary>
        [Category("SystemActivity")]
        HardwareConfigurationControl = 15

        #endregion
    }
}
