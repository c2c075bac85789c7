/*
 * Declares turning registration email content, in a given language, into registration data.
 */
using VALVOLIX.Contracts.DataContracts.Licensing;

namespace VALVOLIX.Common.Abstract.Parsers
{
    public interface IRegistrationEmailParser
    {
        RegistrationData ParseResponse(string content, string language);
    }
}
