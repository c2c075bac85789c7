namespace VALVOLIX.Agent.Communications
{
    /// <summary>
    /// The default for retry is compiled into each caller, so changing it means rebuilding the
    /// callers.
    /// </summary>
    public interface IAgentStateReporter
    {
        void SendReport(bool retry = false);

        bool TryConnectToServer();
    }
}
