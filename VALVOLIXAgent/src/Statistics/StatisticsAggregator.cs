/*
 * Collects fired rules into an in-memory cache of alerts keyed by signature id. Each alert points
 * by log id into a shared cache of distinct log texts. The three RuleFired methods all go through
 * UpdateCache under one lock. UpdateCache applies frequency and ignore throttling and the
 * MaxAlerts limit, and raises the immediate-alarm callback when a rule's level reaches
 * CriticalAlertLevel. GetAlerts hands out copies of the alerts together with the logs they
 * reference. After sending, AlertsSent subtracts the sent counts and drops emptied alerts and
 * unreferenced logs. Reset clears both caches but keeps the throttling state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.ViPNet.DataContracts;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Agent.Settings;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Statistics
{
    /// <summary>
    ///     Представляет собой класс, отвечающий за сбор статистики. 
    ///     Ведёт поддержку кеша событий (алертов и логов).
    /// </summary>
    public class StatisticsAggregator : IStatisticsAggregator
    {
        /// <summary>
        /// Caps how many details per alert contribute logs in GetLogs. The counter is compared
        /// after it is incremented, so at most 19 logs per alert are collected.
        /// </summary>
        private const int RecentLogsCount = 20;

        private readonly DataContractJsonSerializer alertDataSerializer = new DataContractJsonSerializer(typeof(AlertData));
        /// <summary>
        /// Keyed by the rule's SigID. AlertData.SigId holds the same number as a string, which
        /// AlertsSent parses back.
        /// </summary>
        private readonly Dictionary<int, AlertData> alertsCache = new Dictionary<int, AlertData>();
        private readonly object locker = new object();
        private readonly Logger log = LogManager.GetLogger(typeof(StatisticsAggregator).ToString());
        /// <summary>
        /// Keyed by log id. GetNewLogId gives one above the current maximum, so once the highest id
        /// is removed, that id can be handed out again.
        /// </summary>
        private readonly Dictionary<int, LogItem> logsCache = new Dictionary<int, LogItem>();
        /// <summary>
        /// Maps each rule to the time until which its further firings are dropped. IsIgnored locks
        /// this dictionary itself in addition to the main lock held by its caller.
        /// </summary>
        private readonly Dictionary<int, DateTime> ruleIgnoreCache = new Dictionary<int, DateTime>();
        /// <summary>
        /// Timestamped firings per SigID, used to count hits inside a rule's Timeframe. A rule can
        /// have many entries here.
        /// </summary>
        private readonly List<Tuple<int, DateTime>> ruleRetryCache = new List<Tuple<int, DateTime>>();

        /// <summary>
        ///     Функция, вызываемая, в случае, если сработало правило критического типа.
        /// </summary>
        private Action alarmCallback;
        
        /// <summary>
        /// Read on every firing for MaxAlerts and CriticalAlertLevel, so it must be injected before
        /// any rule fires.
        /// </summary>
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }
		
		/// <summary>
        ///     Событие отправлены на сервер. Удаление их из кэша.
        /// </summary>
        public void AlertsSent(IEnumerable<AlertData> alerts)
        {
            log.Debug("Удаление лишних событий после отсылки алертов на сервер");
            lock (locker)
            {
                foreach (AlertData alert in alerts)
                {
                    // int.Parse throws on a non-numeric SigId. The exception then leaves the lock
                    // with earlier alerts in the batch already subtracted and the logs not
                    // cleaned.
                    var sigId = int.Parse(alert.SigId);
                    AlertData cachedAlertData;
                    if (alertsCache.TryGetValue(sigId, out cachedAlertData))
                    {
                        foreach (AlertItem sentAlertDetails in alert.Details)
                        {
                            AlertItem item = cachedAlertData.Details.FirstOrDefault(x => x.LogId == sentAlertDetails.LogId);
                            if (item == null) continue;
                            // Counts are subtracted, not cleared, so firings that arrived between
                            // GetAlerts and this call stay cached. For example, 5 cached and 3
                            // sent leaves 2, and the item is kept.
                            item.Count -= sentAlertDetails.Count;
                            if (item.Count > 0) continue;
                            cachedAlertData.Details.Remove(item);
                        }
                        // An alert is removed only when no details remain. Total and Level of a
                        // surviving alert are not reduced.
                        if (cachedAlertData.Details.Count != 0) continue; 
                        alertsCache.Remove(sigId);
                    }
                }
                // Drops logs that no remaining detail references, inside the same lock.
                CleanLogsCache();
            }
        }

        public Tuple<IEnumerable<AlertData>, IEnumerable<LogItem>> GetAlerts()
        {
            lock (locker)
            {
                // Alerts are deep-copied so the caller can send them while new firings change the
                // cached objects. The LogItem instances returned with them are the cached objects
                // themselves.
                var alerts = alertsCache.Values.Select(Clone).ToList();
                IEnumerable<LogItem> logs = GetLogs(alerts);
                return new Tuple<IEnumerable<AlertData>, IEnumerable<LogItem>>(alerts, logs);
            }
        }

        /// <summary>
        ///     Обработка срабатывания локального правила.
        /// </summary>
        public void LocalRuleFired(RuleInfo rule, string sourceLog)
        {
            // Negative-level local rules are dropped here; network and system rules have no such
            // check.
            if (rule.Level < 0) return;
            lock (locker)
            {
                UpdateCache(rule, sourceLog, SettingsProvider.MaxAlerts);
            }
        }
		
		/// <summary>
        ///     Обработка срабатывания сетевого правила.
        /// </summary>
        public void NetRuleFired(RuleInfo rule, string log)
        {
            lock (locker)
            {
                UpdateCache(rule, log, SettingsProvider.MaxAlerts);
            }
        }
		
		public void PrintStatistics()
        {
            // Reports distinct cached SigIDs, not the number of firings.
            lock (locker) { log.Info("Fired rules: {0}", alertsCache.Count); }
        }

        
        public void RegisterCallback(Action immediateAlarmCallback)
        {
            // Assigned without the lock. Each call replaces the previous callback, so only one is
            // kept.
            alarmCallback = immediateAlarmCallback;
        }

        public void Reset()
        {
            lock (locker)
            {
                // The ignore and retry throttling caches are not cleared.
                log.Debug("Очиста кэша событий: удалено {0} алертов и {1} логов.", alertsCache.Count, logsCache.Count);
                alertsCache.Clear();
                logsCache.Clear();
            }
        }

        /// <summary>
        ///     Обработка срабатывания системного правила.
        /// </summary>
        public void SysRuleFired(RuleInfo rule, string log)
        {
            lock (locker)
            {
                UpdateCache(rule, log, SettingsProvider.MaxAlerts);
            }
        }

		/// <summary>
        ///     Проверить, нужно ли моментально отправлять критический алерт.
        /// </summary>
        /// <param name="level">
        ///     Критичность алерта.
        /// </param>
        private void CheckForImmediateAlert(int level)
        {
            // A level equal to the threshold triggers the callback. For example, the default 3
            // fires for levels 3 and above. The callback runs while the caller holds locker.
            if (level < SettingsProvider.CriticalAlertLevel) return;
            if (alarmCallback == null)
            {
                log.Error("There is no callback for immediate alert.");
                return;
            }
            alarmCallback.Invoke();
        }

        /// <summary>
        ///     Удаление из кэша событий, на которые не ссылаются алерты.
        /// </summary>
        private void CleanLogsCache()
        {
            // Collects the log ids still referenced by any alert detail; every other id in
            // logsCache is removed.
            List<int> existingIds = alertsCache.Values.SelectMany(x => x.Details).Select(x => x.LogId).Distinct().ToList();
            foreach (int id in logsCache.Keys.ToList().Except(existingIds).ToList())
            {
                logsCache.Remove(id);
            }
        }

        /// <summary>
        /// Makes a deep copy by a round trip through DataContract JSON: it serializes to a string,
        /// then deserializes a fresh object, so the nested Details list is new too.
        /// </summary>
        private AlertData Clone(AlertData alertData)
        {
            string json;
            using (var stream = new MemoryStream())
            {
                alertDataSerializer.WriteObject(stream, alertData);
                // Rewinds before reading; otherwise ReadToEnd would start at the end of the stream
                // and return an empty string.
                stream.Position = 0;
                using (var streamReader = new StreamReader(stream))
                {
                    json = streamReader.ReadToEnd();
                }
            }

            using (var stream = new MemoryStream())
            {
                using (var streamWriter = new StreamWriter(stream))
                {
                    streamWriter.Write(json);
                    // Flush pushes the written text into the MemoryStream before it is rewound and
                    // deserialized.
                    streamWriter.Flush();
                    stream.Position = 0;
                    return alertDataSerializer.ReadObject(stream) as AlertData;
                }
            }
        }

        private LogItem GetFromLogsCache(int id)
        {
            LogItem value;
            // A missing id yields a placeholder with empty text instead of null, so every
            // referenced id still gets an entry.
            return !logsCache.TryGetValue(id, out value) ? new LogItem { Id = id, Log = string.Empty } : value;
        }

        private IEnumerable<LogItem> GetLogs(IEnumerable<AlertData> alerts)
        {
            var logs = new Dictionary<int, LogItem>();
            foreach (AlertData alert in alerts)
            {
                var count = 0;
                foreach (AlertItem item in alert.Details)
                {
                    count++;
                    if (count == RecentLogsCount) break;
                    if (!logs.ContainsKey(item.LogId))
                    {
                        logs.Add(item.LogId, GetFromLogsCache(item.LogId));
                    }
                }
            }
            return logs.Values.ToList();
        }

        private int GetNewLogId()
        {
            // Starts at 1 for an empty cache. For example, keys {1, 4} give 5.
            return logsCache.Count != 0 ? logsCache.Max(x => x.Key) + 1 : 1;
        }

        private bool IsIgnored(RuleInfo rule)
        {
            // IgnorePeriod is in seconds; zero or a negative value disables it.
            if (rule.IgnorePeriod <= 0) return false;
            lock (ruleIgnoreCache)
            {
                DateTime now = DateTime.Now;
                DateTime ignoreExpiration;
                if (ruleIgnoreCache.TryGetValue(rule.SigID, out ignoreExpiration))
                {
                    // For example, IgnorePeriod 60 with a first firing at 10:00:00 drops firings
                    // up to and including 10:01:00. The first firing after that passes and starts
                    // a new window.
                    if (ignoreExpiration >= now)
                    {
                        log.Debug("Событие {0} блокировано по атрибуту ignore.", rule.SigID);
                        return true;
                    }
                    ruleIgnoreCache.Remove(rule.SigID);
                }
                ruleIgnoreCache.Add(rule.SigID, now.AddSeconds(rule.IgnorePeriod));
                return false;
            }
        }

        private bool IsRetryBlocked(RuleInfo rule)
        {
            // A non-positive Frequency or Timeframe turns off this check.
            if (rule.Frequency <= 0 || rule.Timeframe <= 0) return false;
            lock (ruleRetryCache)
            {
                DateTime now = DateTime.Now;
                DateTime periodStart = now.AddSeconds(-rule.Timeframe);
                // Removes this rule's hits older than Timeframe seconds, then records the current
                // hit.
                ruleRetryCache.Where(x => x.Item1 == rule.SigID && x.Item2 < periodStart).ToList().ForEach(x => ruleRetryCache.Remove(x));
                ruleRetryCache.Add(new Tuple<int, DateTime>(rule.SigID, now));
                // Firings are held back until Frequency hits fall within the window. The hit that
                // reaches it passes and clears the rule's list. For example, with Frequency 3 and
                // Timeframe 60, hits at 0 s and 10 s are blocked, the hit at 20 s passes, and the
                // next pass needs three new hits.
                if (ruleRetryCache.Count(x => x.Item1 == rule.SigID) < rule.Frequency)
                {
                    log.Debug("Событие {0} блокировано по атрибуту frequency.", rule.SigID);
                    return true;
                }
                ruleRetryCache.RemoveAll(x => x.Item1 == rule.SigID);
                return false;
            }
        }

        /// <summary>
        ///     Обновление кэша событий.
        ///     Если в кэше уже есть лог, который обнаружен данным правилом, 
        ///     то будет изменён только алерт. 
        ///     Количество алертов ограничено параметром maxAlerts.
        /// </summary>
        /// <param name="rule">
        ///     Сработавшее правило.
        /// </param>
        /// <param name="sourceLog">
        ///     Фрагмент обнаруженной атаки.
        /// </param>
        /// <param name="maxAlerts">
        ///     Параметр из настроек.
        /// </param>
        private void UpdateCache(RuleInfo rule, string sourceLog, int maxAlerts)
        {
            // Retry is checked first, so a firing blocked by frequency never starts an ignore
            // window. A firing that passes frequency but is then ignored has still cleared the
            // rule's retry list.
            if (IsRetryBlocked(rule) || IsIgnored(rule)) return;
            // The limit counts distinct cached rules. Once maxAlerts SigIDs are cached, every
            // firing is dropped, including firings of rules already in the cache.
            if (alertsCache.Count >= maxAlerts)
            {
                log.Warn("Количество записей превышает допустимый предел. Событие {0} будет отброшено.", rule.SigID);
                return;
            }
            // Null characters become spaces, and the text is trimmed, before it is matched and
            // stored.
            sourceLog = sourceLog.Replace("\0", " ").Trim();
            // Identical log text is stored once and shared by every alert that matches it. The
            // lookup is a linear scan over all cached logs.
            LogItem logItem = logsCache.Where(x => x.Value.Log == sourceLog).Select(x => x.Value).FirstOrDefault();
            if (logItem == null)
            {
                int id = GetNewLogId();
                logItem = new LogItem { Id = id, Log = sourceLog };
                logsCache.Add(id, logItem);
            }
            AlertData cachedAlert;
            if (alertsCache.TryGetValue(rule.SigID, out cachedAlert))
            {
                // Level is overwritten with the latest firing's level. Total counts every firing,
                // and each detail counts the firings for one distinct log.
                cachedAlert.Level = rule.Level;
                cachedAlert.Total++;
                AlertItem details = cachedAlert.Details.FirstOrDefault(x => x.LogId == logItem.Id);
                if (details != null)
                {
                    details.Count++;
                    CheckForImmediateAlert(rule.Level);
                    return;
                }
                AlertItem item = new AlertItem { Count = 1, LogId = logItem.Id };
                cachedAlert.Details.Add(item);
                CheckForImmediateAlert(rule.Level);
                return;
            }
            AlertData alert = new AlertData
                                             {
                                                 Description = rule.Comment,
                                                 Level = rule.Level,
                                                 SigId = rule.SigID.ToString(),
                                                 Total = 1,
                                                 Details = new List<AlertItem> { new AlertItem { Count = 1, LogId = logItem.Id } }
                                             };
            alertsCache.Add(rule.SigID, alert);
            CheckForImmediateAlert(rule.Level);
        }
    }
}
