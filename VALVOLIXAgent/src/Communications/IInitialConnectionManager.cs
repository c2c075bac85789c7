namespace VALVOLIX.Agent.Communications
{
    using VALVOLIX.Contracts.Agent;

    /// <summary>
    /// ProcessReponse turns raw reply bytes into a HostConfig.
    /// </summary>
    public interface IInitialConnectionManager
    {
        byte[] CreateRequest();

        HostConfig ProcessReponse(byte[] data);
    }
}
