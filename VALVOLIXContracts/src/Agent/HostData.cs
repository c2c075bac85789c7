/*
 * Data contract for what a host reports: its Guid, machine name and MAC string, the last user and
 * logon, and an OnTime span. It also carries its rule version, alerts, log items, and the date and
 * result lines of its last self-test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent
{
    [DataContract]
    public class HostData
    {
        /// <summary>
        /// Like Logs and LastSelfTestResult, this list has no initializer and stays null until
        /// assigned or deserialized.
        /// </summary>
        [DataMember(Name = "alerts")]
        public List<AlertData> Alerts { get; set; }

        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, so a host with no recorded logon can omit it. LastSelfTestDate is not nullable
        /// and defaults to DateTime.MinValue instead.
        /// </summary>
        [DataMember(Name = "lastlogon")]
        public DateTime? LastLogin { get; set; }

        [DataMember(Name = "testdate")]
        public DateTime LastSelfTestDate { get; set; }

        [DataMember(Name = "testres")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<string> LastSelfTestResult { get; set; }

        /// <summary>
        /// Имя учетной записи, вошедшей в систему последней
        /// </summary>
        [DataMember(Name = "user")]
        public string LastUser { get; set; }

        /// <summary>
        /// Each LogItem pairs an integer Id with its text under the short keys "i" and "l".
        /// </summary>
        [DataMember(Name = "logs")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<LogItem> Logs { get; set; }

        /// <summary>
        /// Имя машины в домене
        /// </summary>
        [DataMember(Name = "mname")]
        public string MachineName { get; set; }

        [DataMember(Name = "ontime")]
        public TimeSpan OnTime { get; set; }

        /// <summary>
        /// Версия правил, с которой работает агент
        /// </summary>
        [DataMember(Name = "rules")]
        public string RuleVersion { get; set; }

        /// <summary>
        /// Имя учетной записи, с которой произошел вход в ViPNet
        /// </summary>
        [DataMember(Name = "vpnuser")]
        public string ViPNetUser { get; set; }

        /// <summary>
        /// Held as a plain string; no MAC format is checked here.
        /// </summary>
        [DataMember(Name = "mac")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string Mac { get; set; }
    }
}
