using System;

namespace Helpers.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// At most maxLength characters from the start; null stays null.
        /// </summary>
        public static string ExtSubstring(this string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The bytes as hex pairs, for traces; null gives an empty text.
        /// </summary>
        public static string ToBinaryString(this byte[] data)
        {
            return data == null ? string.Empty : BitConverter.ToString(data);
        }
    }
}
