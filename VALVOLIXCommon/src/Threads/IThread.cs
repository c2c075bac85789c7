/*
 * Declares Init, Start and Stop, each taking no arguments and returning nothing.
 */
namespace VALVOLIX.Common.Threads
{
    public interface IThread
    {
        void Init();
        void Start();
        void Stop();
    }
}
