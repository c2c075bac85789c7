/*
 * Holds one static UTF-8 Encoding instance for converting data between text and bytes.
 */
using System.Text;

namespace VALVOLIX.Contracts.Constants
{
    public static class EncodingConstants
    {
        public static readonly Encoding DataEncoding = Encoding.UTF8;
    }
}
