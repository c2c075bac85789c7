/*
 * Holds one constant, a string of six asterisks.
 */
namespace VALVOLIX.Common.Constants
{
    public static class ValueConstants
    {
        public const string PasswordReplacer = "******";
    }
}
