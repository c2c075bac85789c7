using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALVOLIX.Analyzer.Agent.Parser;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Agent.Caches;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.Contracts.DataContracts;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Threads.Mining
{
    /// <summary>
    ///     Обработчик системных логов.
    /// </summary>
    public class MiningTextLogThread : ThreadBase
    {
        //неомходима для кеширования файлов и их последообего чтения используемый файл и текущия позиция
        private readonly List<FilePosition> listFilePosition = new List<FilePosition>();
        private readonly Logger log = LogManager.GetLogger(typeof (MiningTextLogThread).ToString());
        [Dependency]
        public IAnyLogParser AnyLogParser { get; set; }
		
		[Dependency]
        public ILogCache LogCache { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        /// <summary>
        ///     Инициализация потока.
        /// </summary>
        protected override void DoInit()
        {
            // Subscribe first so that every later settings change runs ReInit again.
            RuleSetProcessorFacade.SubscribeForChanges(ReInit);

            // The first pass uses init mode, so files that exist at startup are read only from
            // their current end.
            ReInit();
        }

        /// <summary>
        ///     Добавление файлов в список если они соответствует фильтрам маски и пути 
        ///    из класса CustomLogSettingsInfo. 
        ///     1)Для файла проверяем есть ли он в списке listFilePosition.
        ///     при инициализации положение устанавливаем на текуший конец файла 
        ///       для считывания только новых записей.
        ///     2)Считываем новые записи файлов из listFilePosition 
        ///       и если они есть то помещаем их в кэш логов.
        ///     
        ///     Значения по умолчанию задаются в классе CustomLogSettingsInfo.
        /// </summary>
        protected override bool DoWork()
        {
            // Without init, a file that appears after startup is added at position 0 and read from
            // its beginning.
            ChangeList();
            // GetNextList fills this through out. It is stored only when records came back, so a
            // file with no new entries keeps its old offset.
            int position = 0;
            foreach (FilePosition filePosition in listFilePosition)
            {
                List<string> newRecords = AnyLogParser.GetNextList(filePosition.File,filePosition.Position,out position);
                if (newRecords.Count > 0)
                {
                    filePosition.Position = position;
                    log.Info("Обнаружено {0} новых записей логов в файле {1}.", newRecords.Count, filePosition.File);

                    LogCache.AddRange(newRecords, LogCacheType.Other);
                }
            }
            return false;
        }

        private void ChangeList(bool init = false)
        {
            List<string> files = new List<string>();
            foreach (var info in RuleSetProcessorFacade.GetCustomLogSettings().Info)
            {
                try
                {
                    // A null Mask becomes an empty pattern. Subfolders are searched too, and a
                    // file matched by two entries is listed twice.
                    files.AddRange(Directory.GetFiles(info.Path, info.Mask ?? string.Empty, SearchOption.AllDirectories).ToList());
                }
                catch (Exception ex)
                {
                    // A missing or unreadable folder is only logged, and the remaining entries are
                    // still scanned.
                    log.Error("Log processing error: {0}", ex.Message);
                }
            }
            foreach (string file in files)
            {
                // Matching is by exact path string, so a file already tracked keeps its position.
                if (!listFilePosition.Exists(x => x.File == file))
                {
                    int position = 0;
                    if (init)
                    {
                        AnyLogParser.GetAllList(file,out position);
                        listFilePosition.Add(new FilePosition(file, position));
                    }
                    else
                    {
                        listFilePosition.Add(new FilePosition(file, 0));
                    }
                }
            }
            // Equal counts are taken to mean that no tracked file has dropped out. A file matched
            // by two entries is counted once.
            if (listFilePosition.Count == files.Distinct().Count()) return;
            //если количество файлов отличается удаляем файлы, удалённые/ неактуальные после изменения настроек. 
            foreach (FilePosition item in listFilePosition.Where(item => !files.Exists(x => x == item.File)).ToList())
            {
                // The ToList snapshot above allows removing from listFilePosition inside this
                // loop.
                listFilePosition.Remove(item);
            }
        }

        /// <summary>
        ///     Переинициализация потока.
        /// </summary>
        private void ReInit()
        {
            var settings = RuleSetProcessorFacade.GetCustomLogSettings();
            // Null settings, a disabled state or an empty Info list stop the work, and Period and
            // the file list are left as they were.
            NotWork = settings == null || !settings.Enabled || settings.Info.Count == 0;
            if (NotWork)
            {
                return;
            }
            // A period of 0 falls back to 15 seconds. For example, 30 gives 30 seconds.
            Period = settings.Period == 0 ? TimeSpan.FromSeconds(15) : TimeSpan.FromSeconds(settings.Period);
            // Init mode puts known files at their current end, so only entries written from now on
            // are sent to the cache.
            ChangeList(true);
        }
    }
}
