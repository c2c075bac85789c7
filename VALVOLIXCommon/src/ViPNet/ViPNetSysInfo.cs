/*
 * Holds one parsed system-info row; LastActivity stays null unless a 4-byte time column was
 * present.
 */
using System;

namespace VALVOLIX.Common.ViPNet
{
  public class ViPNetSysInfo
  {
    public string CurrentUserName { get; set; }

    public string HostName { get; set; }

    public DateTime? LastActivity { get; set; }

    public string Name { get; set; }

    public string NetName { get; set; }
  }
}
