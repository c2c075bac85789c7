using System.Text.RegularExpressions;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    /// Класс для хранения данных об элеметне декодера
    /// </summary>
    public class DecoderElement
    {
        /// <summary>
        /// Смещение
        /// </summary>
        public DecoderOffsets Offset { get; set; }

        /// <summary>
        /// Данные
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Регулярное выражение
        /// </summary>
        public RegexEx Regex { get; set; }

        /// <summary>
        /// Получить полное совпадение для регулярного выражения
        /// </summary>
        /// <param name="line">Строка</param>
        /// <param name="offset">Смещение</param>
        /// <returns></returns>
        public Match GetMatch(string line, int offset = 0)
        {
            // A null regex, a null line or an offset past the end gives null; a negative offset
            // throws from Substring.
            if (Regex == null) return null;
            if (line == null) return null;
            if (offset > line.Length) return null;

            // Trimming happens after the offset is applied, so spaces right after the offset do
            // not affect the match.
            string text = line.Substring(offset).Trim();

            // Gives null, not a failed Match, when nothing matches. An offset equal to the length
            // leaves an empty string, which never matches.
            Match match = Regex.Match(text);

            return match;
        }

        /// <summary>
        /// Проверка значения на соответствии
        /// </summary>
        /// <param name="offset">Значение которое необходимо проверить</param>
        /// <returns>True - в случае совпадения</returns>
        public bool Is(DecoderOffsets offset)
        {
            // True when the two values share at least one set bit; an argument of zero always
            // gives false.
            return (Offset & offset) > 0;
        }
    }
}
