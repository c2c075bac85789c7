namespace VALVOLIX.Agent.Plus.Client
{
  /// <summary>
  /// The values are explicit, so reordering the members keeps their numbers.
  /// </summary>
  public enum AntivirusState
  {
    NotActive = 0,
    Normal = 1,
    Warning = 2,
    Alarm = 3,
  }
}
