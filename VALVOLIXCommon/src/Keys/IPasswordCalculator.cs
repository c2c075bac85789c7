/*
 * Declares two hash computations from a login and a password: a current one and an obsolete one.
 */
namespace VALVOLIX.Common.Keys
{
    public interface IPasswordCalculator
    {
        string GetObsoletePasswordHash(string login, string secretPassword);
        string GetPasswordHash(string login, string secretPassword);
    }
}
