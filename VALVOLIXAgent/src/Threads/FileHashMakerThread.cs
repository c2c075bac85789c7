using System;
using System.IO;
using System.Security.Cryptography;
using VALVOLIX.Agent.Caches;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.L10n.Properties;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Threads
{
    /// <summary>
    /// Takes created files from the cache, hashes them with MD5 and reports each one as a fired
    /// rule. Files that cannot be read are retried later.
    /// </summary>
    public class FileHashMakerThread : ThreadBase
    {
        [Dependency]
        public IFileCache FileCache { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        private readonly int cycleCount = 30;
        private readonly int delay = 2;
        private readonly Logger log = LogManager.GetLogger(typeof (FileHashMakerThread).ToString());

        protected override void DoInit()
        {
            Period = TimeSpan.FromMilliseconds(50);
        }
        
        protected override bool DoWork()
        {
            var item = FileCache.Get();
            if (item == null)
            {
                return false;
            }
            // Items that are not yet due go back into the cache untouched.
            if (item.Item3 > DateTime.Now)
            {
                FileCache.Add(item);
                return true;
            }
            var hash = "none";

            // Once the attempt count exceeds cycleCount (30), the file is reported with hash
            // "none" instead of being retried again. At 2 s per retry, this takes roughly a
            // minute.
            if (item.Item4 <= cycleCount)
            {
                try
                {
                    using (var bs = new BufferedStream(File.OpenRead(item.Item1), 1200000))
                    using (var md5 = MD5.Create())
                    {
                        // Uppercase hex without dashes: 32 characters for an MD5 digest.
                        hash = BitConverter.ToString(md5.ComputeHash(bs)).Replace("-", string.Empty);
                    }                    
                }
                catch (Exception)
                {
                    // Any open or read failure, such as a file still locked, requeues the item
                    // with count + 1, due delay (2) seconds later.
                    FileCache.Add(item.Item1, item.Item2, DateTime.Now.AddSeconds(delay), item.Item4 + 1);
                    return true;
                }             
            }

            var extendedInfo = string.Format("file created: {0} hash: {1}", item.Item1, hash);
            log.Info("возникло новое событие FileHashChecker: {0}", extendedInfo);

            RuleInfo ruleInfo = new RuleInfo
                                    {
                                        Level = 0,
                                        SigID = item.Item2,
                                        Comment = Resources.FileHashControl_MonitoringMethod
                                    };
            StatisticsAggregator.SysRuleFired(ruleInfo, extendedInfo);

            return true;
        }
    }
}
