/*
 * Declares a yes-or-no check on a single command string.
 */
namespace VALVOLIX.Common.Abstract.Validators
{
    public interface ICmdCommandsValidator
    {
        bool IsValid(string command);
    }
}
