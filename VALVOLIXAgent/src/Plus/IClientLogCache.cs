namespace VALVOLIX.Agent.Plus
{
    using VALVOLIX.Contracts.Agent;

    /// <summary>
    /// Exchanges NetAlertData items through Add and Get.
    /// </summary>
    public interface IClientLogCache
    {
        void Add(NetAlertData line);

        NetAlertData Get();
    }
}
