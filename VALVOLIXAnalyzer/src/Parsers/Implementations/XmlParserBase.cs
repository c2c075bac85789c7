/*
 * Supplies helpers that subclasses use to read XML rule and decoder definitions. Attribute readers
 * turn missing or unparsable values into null, -1 or false; another helper joins the text of all
 * same-named child elements; and ParseMultiFieldRegex builds a compiled Regex, wrapped in RegexEx,
 * from that text and its flag attributes. StoreUnknowns records, across all calls on one instance,
 * the attribute and element names outside the caller's known sets, and NotifyUnknowns later writes
 * them to the log as warnings. The two lists only grow; this class never clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using VALVOLIX.Analyzer.DataContracts;
using NLog;

namespace VALVOLIX.Analyzer.Parsers.Implementations
{
    /// <summary>
    ///     Базовый класс для парсинга rules и decoders, содержит вспомогательные методы
    /// </summary>
    // ReSharper disable InconsistentNaming
    public abstract class XmlParserBase
    {
        // ReSharper restore InconsistentNaming

        /// <summary>
        ///     Неизвестные Атрибуты
        /// </summary>
        private readonly List<string> unknownAttributes = new List<string>();

        /// <summary>
        ///     Не используемые Элементы
        /// </summary>
        private readonly List<string> unknownElements = new List<string>();

        /// <summary>
        ///     Логгер
        /// </summary>
        private readonly Logger log = LogManager.GetLogger(typeof(XmlParserBase).ToString());

        /// <summary>
        ///     Получить значение dotincludenewlines из XML контекста
        /// </summary>
        public static bool GetDotIncludeNewLines(XElement element)
        {
            // Either the long name or its one-letter alias set to "true" turns the flag on. The
            // non-short-circuit | reads both, and the three methods below follow the same pattern.
            return GetBoolAttribute(element, "dotincludenewlines") | GetBoolAttribute(element, "s");
        }

        /// <summary>
        ///     Получить значение ignorecase из XML контекста
        /// </summary>
        public static bool GetIgnoreCase(XElement element)
        {
            return GetBoolAttribute(element, "ignorecase") | GetBoolAttribute(element, "i");
        }

        /// <summary>
        ///     Получить значение ignorewhitespaces из XML контекста
        /// </summary>
        public static bool GetIgnoreWhitespaces(XElement element)
        {
            return GetBoolAttribute(element, "ignorewhitespaces") | GetBoolAttribute(element, "x");
        }

        /// <summary>
        ///     Получить значение multiline из XML контекста
        /// </summary>
        public static bool GetMultiline(XElement element)
        {
            return GetBoolAttribute(element, "multiline") | GetBoolAttribute(element, "m");
        }

        /// <summary>
        /// Оповестить о неизвестных атрибутах и элементах
        /// </summary>
        public void NotifyUnknowns()
        {
            // Атрибуты
            PrintNonEmptyList(unknownAttributes, "Неизвестные атрибуты: ");

            // Элементы
            PrintNonEmptyList(unknownElements, "Неизвестные элементы: ");
        }

        /// <summary>
        ///     Фабрика регулярных выражений
        /// </summary>
        private static Regex CreateRegex(string regex, bool ignorecase)
        {
            // Empty or whitespace patterns give null instead of a Regex.
            if (string.IsNullOrWhiteSpace(regex))
            {
                return null;
            }

            // Trailing '|' characters are cut, so "foo|bar|" becomes "foo|bar"; left in, the empty
            // last alternative would let the pattern match any input.
            string expr = regex.TrimEnd('|');
            
            // RegexOptions.Compiled is always set; only IgnoreCase depends on the flags.
            RegexOptions options = RegexOptions.Compiled;

            if (ignorecase)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // An invalid pattern makes the Regex constructor throw ArgumentException, which
            // ParseMultiFieldRegex catches.
            return new Regex(expr, options);
        }

        /// <summary>
        /// Получить булевый атрибут
        /// </summary>
        private static bool GetBoolAttribute(XElement element, string attributeName)
        {
            XAttribute attribute = element.Attribute(attributeName);
            bool result;

            // A missing attribute, or a value bool.TryParse rejects such as "1" or "yes", counts
            // as false; "True" in any letter case counts as true.
            return (attribute != null) && bool.TryParse(attribute.Value, out result) && result;
        }

        /// <summary>
        ///     Получить содержание всех одинаково именованных элементов
        /// </summary>
        protected static string GetAllElementsContent(XElement element, string name)
        {
            // Discards the flags and returns only the joined text.
            bool ignorecase, multiline, dotincludenewlines, ignorewhitespaces;

            return GetAllElementsContent(element, name, out ignorecase, out multiline, out dotincludenewlines, out ignorewhitespaces);
        }

        /// <summary>
        ///     Получить содержание всех одинаково именованных элементов
        /// </summary>
        protected static string GetAllElementsContent(
            XElement element, string name,
            out bool ignorecase, out bool multiline, out bool dotincludenewlines, out bool ignorewhitespaces)
        {
            ignorecase = false;
            multiline = false;
            dotincludenewlines = false;
            ignorewhitespaces = false;
            // Only direct children with this exact name are read, not deeper descendants.
            List<XElement> valuableElements = element.Elements(name).ToList();

            foreach (XElement valuableElement in valuableElements)
            {
                // Flags are OR-ed over all elements, so one element with ignorecase="true" makes
                // the whole joined pattern case-insensitive.
                ignorecase |= GetIgnoreCase(valuableElement);
                multiline |= GetMultiline(valuableElement);
                dotincludenewlines |= GetDotIncludeNewLines(valuableElement);
                ignorewhitespaces |= GetIgnoreWhitespaces(valuableElement);
            }

            // Texts are joined with no separator, so <regex>a</regex><regex>b</regex> yields "ab";
            // with no such element, the result is an empty string.
            return valuableElements.Any() 
                ? valuableElements.Select(x => x.Value).Aggregate((x, n) => x + n) 
                : string.Empty;
        }

        /// <summary>
        ///     Получить значение атрибута
        /// </summary>
        protected static string GetAttributeValue(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>
        ///     Получить значение числового атрибута
        /// </summary>
        protected static int GetIntAttributeValue(XElement element, string name)
        {
            int value;
            string strValue = GetAttributeValue(element, name);

            // Missing or non-numeric values return -1, which cannot be told apart from an explicit
            // "-1".
            return int.TryParse(strValue, out value) ? value : -1;
        }

        /// <summary>
        /// Получить значение единственного элемента с указанным именем.
        /// Если таких элементов несколько, - то вернёт значение первого с генерацией ошибки.
        /// </summary>
        protected string GetSingleElementValue(XElement element, string name)
        {
            List<XElement> elements = element.Elements(name).ToList();
            // No element returns null. More than one is logged and the first one's value is
            // returned.
            if (elements.Count == 0)
            {
                return null;
            }
            if (elements.Count > 1)
            {
                log.Error("To many elements '{0}'.", name);
            }
            return elements.First().Value;
        }

        /// <summary>
        ///     Построить регулярное выражение
        /// </summary>
        protected RegexEx ParseMultiFieldRegex(XElement element, string name)
        {
            try
            {
                bool ignoreCase, multiline, dotincludenewlines, ignorewhitespaces;
                string regex = GetAllElementsContent(
                    element, name, out ignoreCase, out multiline, out dotincludenewlines, out ignorewhitespaces);

                // Only carriage returns and line feeds are removed; spaces and tabs stay, and the
                // flag is not passed on as a RegexOptions value.
                if (ignorewhitespaces)
                {
                    regex = regex.Replace("\r", string.Empty).Replace("\n", string.Empty);
                }

                // This check runs after stripping, so a pattern made only of line breaks also
                // returns null.
                if (string.IsNullOrWhiteSpace(regex))
                {
                    return null;
                }

                Regex compiledRegex = CreateRegex(regex, ignoreCase);

                // ignoreCase goes into RegexOptions, while multiline and dotincludenewlines become
                // RegexEx properties applied in its GetLines step.
                return new RegexEx(compiledRegex)
                           {
                               Multiline = multiline, 
                               DotIncludeNewLines = dotincludenewlines, 
                           };
            }
            catch (Exception ex)
            {
                // Any exception, such as one from an invalid pattern, is logged and ends in null,
                // the same result as a missing element.
                log.Error(ex);
            }

            return null;
        }

        /// <summary>
        ///     Проверяет наличие конкретного регулярного выражения
        /// </summary>
        protected RegexEx ParseRegexIfExists(XElement element, string name)
        {
            // Gives the same result as ParseMultiFieldRegex: null when the element is absent,
            // empty or fails to compile.
            return ParseMultiFieldRegex(element, name);
        }

        /// <summary>
        ///     Оповеить о не используемых Атрибутах и Элементах
        /// </summary>
        protected void StoreUnknowns(XElement rule, ICollection<string> knownAttributes, ICollection<string> knownElements)
        {
            // Names are lower-cased before the check, so knownAttributes and knownElements must
            // hold lower-case names to match. Each unknown name is stored only once.
            foreach (string attributeName in 
                rule.Attributes()
                    .Select(x => x.Name)
                    .Select(x => x.LocalName.ToLowerInvariant())
                    .Where(x => !knownAttributes.Contains(x))
                    .ToList())
            {
                if (!unknownAttributes.Contains(attributeName))
                {
                    unknownAttributes.Add(attributeName);
                }
            }

            foreach (string elementName in 
                rule.Elements()
                    .Select(x => x.Name)
                    .Select(x => x.LocalName.ToLowerInvariant())
                    .Where(x => !knownElements.Contains(x))
                    .ToList())
            {
                if (!unknownElements.Contains(elementName))
                {
                    unknownElements.Add(elementName);
                }
            }
        }

        private void PrintNonEmptyList(List<string> items, string name)
        {
            if (items.Count > 0)
            {
                // The header is logged once, then each name on its own warning line indented by
                // three spaces; an empty list logs nothing.
                log.Warn(name);
                items.ForEach(x => log.Warn("   " + x));
            }
        }
    }
}
