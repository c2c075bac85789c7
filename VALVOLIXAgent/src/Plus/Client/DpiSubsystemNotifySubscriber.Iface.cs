namespace VALVOLIX.Agent.Plus.Client
{
  public partial class DpiSubsystemNotifySubscriber {
    /// <summary>
    /// The client-side contract that Client implements.
    /// </summary>
    public interface Iface : ISync {
    }
  }
}
