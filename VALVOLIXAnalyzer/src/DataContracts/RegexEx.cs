/*
 * Wraps an optional Regex and applies it line by line. GetLines prepares the input according to
 * DotIncludeNewLines and Multiline; IsMatch then succeeds if any line matches, and Match returns
 * the first successful match. A null inner regex makes IsMatch false and makes Match and ToString
 * return null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    ///     Обертка вокруг обычного регулярного выражения
    /// </summary>
    public class RegexEx
    {
        private readonly Regex regex;

        public RegexEx(Regex regex)
        {
            this.regex = regex;
        }

        /// <summary>
        ///     Можно ли выкинуть переносы строк
        /// </summary>
        public bool DotIncludeNewLines { get; set; }

        /// <summary>
        ///     Нужно ли учитывать переносы строк
        /// </summary>
        public bool Multiline { get; set; }

        public bool IsMatch(string line)
        {
            if (regex == null)
            {
                return false;
            }

            string[] lines = GetLines(line);
            if (lines.Length == 0)
            {
                return false;
            }

            return lines.Any(x => regex.IsMatch(x));
        }

        public Match Match(string line)
        {
            return regex != null ? GetLines(line)
                       .Select(item => regex.Match(item))
                       .FirstOrDefault(match => match.Success) : null;
        }

        public override string ToString()
        {
            return regex != null ? regex.ToString() : null;
        }

        /// <summary>
        ///     Получить линии для работы регэкспа
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private string[] GetLines(string line)
        {
            // Null or whitespace input yields no lines, so IsMatch returns false and Match returns
            // null.
            if (string.IsNullOrWhiteSpace(line))
            {
                return new string[] { };
            }

            if (DotIncludeNewLines)
            {
                // Newlines are removed before the Multiline split, so with both flags set, "a",
                // NewLine, "b" becomes the single line "ab". Only Environment.NewLine is handled,
                // so a lone line feed on Windows is left in place.
                line = line.Replace(Environment.NewLine, string.Empty);
            }

            if (!Multiline)
            {
                return new[] { line };
            }

            return line.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }
    }
}
