namespace VALVOLIX.Agent.Communications
{
    using VALVOLIX.Contracts.Agent;

    /// <summary>
    /// ProcessResponse turns raw reply bytes into a HostConfig.
    /// </summary>
    public interface IInitialConnectionManager
    {
        byte[] CreateRequest();

        HostConfig ProcessResponse(byte[] data);
    }
}
