using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт состояния хоста
    /// </summary>
    [DataContract]
    public sealed class HostStateResponse
    {
        /// <summary>
        /// Активность
        /// </summary>
        [DataMember(Name = "activity", Order = 4)]
        public bool Activity { get; set; }

        /// <summary>
        /// Назначенный набор правил
        /// </summary>
        [DataMember(Name = "assignedRuleSetName", Order = 9, EmitDefaultValue = false)]
        public string AssignedRuleSetName { get; set; }

        /// <summary>
        /// Назначенная версия набора правил
        /// </summary>
        [DataMember(Name = "assignedRuleSetVersion", Order = 10, EmitDefaultValue = false)]
        public string AssignedRuleSetVersion { get; set; }

        /// <summary>
        /// Текущий набор правил
        /// </summary>
        [DataMember(Name = "currentRuleSetName", Order = 7, EmitDefaultValue = false)]
        public string CurrentRuleSetName { get; set; }

        /// <summary>
        /// Текущая версия набора правил
        /// </summary>
        [DataMember(Name = "currentRuleSetVersion", Order = 8, EmitDefaultValue = false)]
        public string CurrentRuleSetVersion { get; set; }

        /// <summary>
        /// Идентификатор состояния
        /// </summary>
        [DataMember(Name = "id", Order = 1)]
        public string Id { get; set; }

        /// <summary>
        /// Последняя активность
        /// </summary>
        [DataMember(Name = "lastActivity", Order = 3, EmitDefaultValue = false)]
        public string LastActivity { get; set; }

        /// <summary>
        /// Последняя диагностика
        /// </summary>
        [DataMember(Name = "lastSelfTest", Order = 5, EmitDefaultValue = false)]
        public string LastSelfTest { get; set; }

        /// <summary>
        /// Версия операционной системы
        /// </summary>
        [DataMember(Name = "osVersion", Order = 6, EmitDefaultValue = false)]
        public string OperationSystemVersion { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        [DataMember(Name = "state", Order = 2)]
        public int State { get; set; }
    }
}
