namespace VALVOLIX.Agent.Plus.Client
{
  /// <summary>
  /// Sent as I32 field 2, so changing these numbers changes what peers receive.
  /// </summary>
  public enum TransportProtocol
  {
    TCP = 0,
    UDP = 1,
  }
}
