/*
 * Decodes an event's log text by trying each enabled Windows decoder from the rule-set facade and
 * stopping at the first full match. Each decoder is searched as a tree with backtracking: every
 * match of its prematch patterns, then every match of its regexes, then each enabled child's
 * prematch and regex, with offsets from earlier matches passed to later patterns. A successful
 * branch ends in ParseMatches, which hands capture-group values to the decoder's field setters and
 * stamps the decoder name on the event; ProcessResult is updated on the decoders visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.DataContracts;
using Unity;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
    /// <summary>
    /// Событие декод объект.
    /// </summary>
    public class DecoderProcessor : IDecoderProcessor
    {
        private readonly Logger log = LogManager.GetLogger(typeof(DecoderProcessor).ToString());

        /// <summary>
        /// Фабрика правил.
        /// </summary>
        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        /// <summary>
        /// Декодирует логи событий.
        /// </summary>
        /// <param name="lf">Данные о полученом событии.</param>
        /// <returns>Результат декодирования.</returns>
        public bool DecodeEvent(EventInfo lf)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(lf.Log))
                {
                    log.Debug("Emptry event - nothing to decode {0}.", lf.FullLog);
                    return false;
                }

                // Decoders run in the order the facade returns them, and the first full match ends
                // the loop; disabled ones are skipped without touching their ProcessResult.
                foreach (var decoder in RuleSetProcessorFacade.GetWindowsDecoders().Where(x => x.IsEnabled))
                {
                    if (!decoder.IsMatchProgram(lf.ProgramName))
                    {
                        decoder.ProcessResult = false;
                        continue;
                    }

                    if (ParentMatchWithChildren(decoder, lf))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from any stage is logged, and the event counts as undecoded.
                this.log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// return max fromset
        /// </summary>
        /// <param name="line">line</param>
        /// <param name="matches">matches</param>
        /// <returns>Смещение</returns>
        private static int GetOffset(string line, IEnumerable<Match> matches)
        {
            // The extra 0 keeps Max from running on an empty sequence and makes null or failed
            // matches yield 0. Example: match ends 12 and 5 give 12.
            return Enumerable.Concat(matches.Select(x => GetOffsetFromMatch(line, x)), new[] { 0 }).Max();
        }

        /// <summary>
        /// Возвращает смещение из совпадения
        /// </summary>
        /// <param name="line">Строка</param>
        /// <param name="match">Расчетные данные</param>
        /// <returns>Смещение</returns>
        private static int GetOffsetFromMatch(string line, Match match)
        {
            if (match == null || !match.Success)
            {
                return 0;
            }

            // The end position comes from searching line for the matched text case-insensitively,
            // not from match.Index, so if the same text occurs earlier the result points past that
            // earlier copy. Example: line "id=7 user=bob" with match "user=bob" gives 5 + 8 = 13.
            return line.IndexOf(match.Value, StringComparison.InvariantCultureIgnoreCase) + match.Length; 
        }

        /// <summary>
        /// Обрабатывает дочерное условие
        /// </summary>
        /// <param name="parentPreMatch">Родительский шаблон</param>
        /// <param name="parentRegexMatch">Родительская регулярка</param>
        /// <param name="decoder">Декодер</param>
        /// <param name="lf">Событие</param>
        /// <returns>Результат обработки PreMatch дочернего</returns>
        private bool DoChildPreMatch(Match parentPreMatch, Match parentRegexMatch, DecoderInfo decoder, EventInfo lf)
        {
            // Without prematch patterns the child goes straight to its regex stage, where offsets
            // tied to a prematch fall back to 0.
            if (!decoder.HasPreMatch)
            {
                return DoChildRegexMatch(parentPreMatch, parentRegexMatch, null, decoder, lf);
            }

            foreach (var pre in decoder.PreMatch)
            {
                var offset = 0;
                if (pre.Is(DecoderOffsets.AfterParent))
                {
                    offset = GetOffset(lf.Log, new[] { parentPreMatch, parentRegexMatch });
                }

                // Every occurrence of the pattern is tried, so the child can still match after a
                // later occurrence when an earlier one fails.
                for (var preMatch = pre.GetMatch(lf.Log, offset); preMatch != null && preMatch.Success; preMatch = preMatch.NextMatch())
                {
                    if (DoChildRegexMatch(parentPreMatch, parentRegexMatch, preMatch, decoder, lf))
                    {
                        decoder.ProcessResult = true;
                        return true;
                    }
                }
            }
   
            decoder.ProcessResult = false;
            return false;
        }

        /// <summary>
        /// Обрабатывает дочернее регулярное условие
        /// </summary>
        /// <param name="parentPreMatch">Родительский шаблон</param>
        /// <param name="parentRegexMatch">Родительская регулярка</param>
        /// <param name="preMatch">Шаблон текущей</param>
        /// <param name="decoder">Декодер</param>
        /// <param name="lf">Событие</param>
        /// <returns>Объект парсинга</returns>
        private bool DoChildRegexMatch(Match parentPreMatch, Match parentRegexMatch, Match preMatch, DecoderInfo decoder, EventInfo lf)
        {
            if (!decoder.HasRegex)
            {
                // With no regex, the groups come from the child prematch first, then the parent
                // regex, then the parent prematch. ParseMatches skips the null ones, and this
                // order fixes which FieldOrdering setter each value reaches.
                return ParseMatches(new List<Match>() { preMatch, parentRegexMatch, parentPreMatch }, decoder, lf);
            }

            var matchList = new List<Match>();

            foreach (var regex in decoder.Regex)
            {
                var offset = 0;
                // The checks are exclusive and run in this order, so a regex with several offset
                // flags uses the first one Is reports: both parent matches, then the child
                // prematch, then the parent regex match.
                if (regex.Is(DecoderOffsets.AfterParent))
                {
                    offset = GetOffset(lf.Log, new[] { parentPreMatch, parentRegexMatch });
                }
                else if (regex.Is(DecoderOffsets.AfterPrematch))
                {
                    offset = GetOffset(lf.Log, new[] { preMatch });
                }
                else if (regex.Is(DecoderOffsets.AfterRegex))
                {
                    offset = GetOffset(lf.Log, new[] { parentRegexMatch });
                }
                    
                // Only the first match of each child regex is used, with no retry on later
                // occurrences, and regexes that fail are left out of the list.
                var match = regex.GetMatch(lf.Log, offset);
                if (match != null && match.Success)
                {
                    matchList.Add(match);
                }
            }
            
            // Only the child's own regex groups are parsed here, not the parent's. If no regex
            // matched, the list is empty and ParseMatches reports success without setting any
            // field.
            return ParseMatches(matchList, decoder, lf);
        }

        /// <summary>
        /// Обработка дочерних элементов
        /// </summary>
        /// <param name="parentPreMatch">Родительский шаблон</param>
        /// <param name="parentRegexMatch">Родительская регулярка</param>
        /// <param name="decoder">Декодер</param>
        /// <param name="lf">Событие</param>
        /// <returns>Объект парсинга</returns>
        private bool DoChildrenMatch(Match parentPreMatch, Match parentRegexMatch, DecoderInfo decoder, EventInfo lf)
        {
            if (!decoder.HasChildren)
            {
                // A leaf that reports HasParent counts as matched at once, without parsing or
                // setting ProcessResult. A decoder with neither children nor a parent is run
                // through the child stage itself, so its own prematch and regex are applied again
                // and their groups are parsed.
                return decoder.HasParent || DoChildPreMatch(parentPreMatch, parentRegexMatch, decoder, lf);
            }

            foreach (var child in decoder.Children.Where(x => x.IsEnabled))
            {
                if (DoChildPreMatch(parentPreMatch, parentRegexMatch, child, lf))
                {
                    decoder.ProcessResult = true;
                    return true;
                }
            }

            decoder.ProcessResult = false;
            return false;
        }

        /// <summary>
        /// Обработка родительского шаблона
        /// </summary>
        /// <param name="parentPreMatch">Родительский шаблон</param>
        /// <param name="decoder">Декодер</param>
        /// <param name="lf">Событие</param>
        /// <returns>Объект парсинга</returns>
        private bool DoParentRegexMatch(Match parentPreMatch, DecoderInfo decoder, EventInfo lf)
        {
            if (!decoder.HasRegex)
            {
                return DoChildrenMatch(parentPreMatch, null, decoder, lf);
            }

            foreach (var regex in decoder.Regex)
            {
                var offset = 0;
                // Only AfterPrematch affects a top-level regex, and only when a prematch match
                // exists; other offset flags leave the offset at 0.
                if ((regex.Offset & DecoderOffsets.AfterPrematch) != 0 && parentPreMatch != null)
                {
                    offset = GetOffset(lf.Log, new[] { parentPreMatch });
                }

                // Each occurrence of the regex is paired with the children in turn, so the search
                // backtracks to the next regex match when no child accepts the current one.
                for (var regexMatch = regex.GetMatch(lf.Log, offset); regexMatch != null && regexMatch.Success; regexMatch = regexMatch.NextMatch())
                {
                    if (DoChildrenMatch(parentPreMatch, regexMatch, decoder, lf))
                    {
                        decoder.ProcessResult = true;
                        return true;
                    }
                }
            }

            decoder.ProcessResult = false;
            return false;
        }

        /// <summary>
        /// Обработка 
        /// </summary>
        /// <param name="decoder">Декодер</param>
        /// <param name="lf">Событие</param>
        /// <returns>Объект парсинга</returns>
        private bool ParentMatchWithChildren(DecoderInfo decoder, EventInfo lf)
        {
            if (!decoder.HasPreMatch)
            {
                return DoParentRegexMatch(null, decoder, lf);
            }

            foreach (var parentPreMatch in decoder.PreMatch)
            {
                for (var match = parentPreMatch.GetMatch(lf.Log, 0); match != null && match.Success; match = match.NextMatch())
                {
                    if (DoParentRegexMatch(match, decoder, lf))
                    {
                        decoder.ProcessResult = true;
                        return true;
                    }
                }
            }

            decoder.ProcessResult = false;
            return false;
        }

        /// <summary>
        /// Парсинг по совпадениям.
        /// </summary>
        /// <param name="matches">Список Match-ей</param>
        /// <param name="decoder">Декодер для которого</param>
        /// <param name="lf">Лог событие</param>
        /// <returns>булево для да это совпадение</returns>
        private bool ParseMatches(IEnumerable<Match> matches, DecoderInfo decoder, EventInfo lf)
        {
            if (matches == null)
            {
                decoder.ProcessResult = false;
                return false;
            }

            var matchesValue = new List<string>();
            foreach (var match in matches)
            {
                if (match == null)
                {
                    continue;
                }

                // Group 0, the whole match, is skipped and one value is taken per capture group,
                // with unmatched groups giving empty strings. Example: pattern (\w+)=(\d+) on
                // "a=1" has three groups and adds "a" and "1".
                matchesValue.AddRange(Enumerable.Range(1, match.Groups.Count - 1).Select(x => match.Groups[x].Value).ToList());
            }

            // The number of values must equal the number of field setters exactly, otherwise the
            // decoder fails; an empty value list skips this check.
            if (decoder.FieldOrdering != null && matchesValue.Count > 0 && decoder.FieldOrdering.Count != matchesValue.Count)
            {
                decoder.ProcessResult = false;
                return false;
            }

            for (var i = 0; i < matchesValue.Count; i++)
            {
                var match = matchesValue.ElementAt(i);
                // Values go to setters by position: the setter at index i is invoked with the
                // event and the i-th value.
                decoder.FieldOrdering.ElementAt(i).Invoke(lf, match);
            }

            // The event records the name of the decoder that parsed it, which for a child is the
            // child's name, not the top-level decoder's.
            lf.Decoder = decoder.Name;
          
            this.log.Debug("Decoder matched: {0}.", decoder.Name);
          
            decoder.ProcessResult = true;
            return true;
        }
    }
}
