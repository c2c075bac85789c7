/*
 * Declares two ways to run a command line and get its output as a string.
 */
namespace VALVOLIX.Analyzer.Agent.Command
{
    public interface ICmdExecutor
    {
        string Run(string command);

        string RunAsync(string command);
    }
}
