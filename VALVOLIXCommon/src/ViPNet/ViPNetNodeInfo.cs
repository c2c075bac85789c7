/*
 * Describes one node from the id-names reply: its hex address, its name and its IP list.
 */
using System.Collections.Generic;

namespace VALVOLIX.Common.ViPNet
{
  public class ViPNetNodeInfo
  {
    public List<string> IpAddresses { get; set; }

    public string Name { get; set; }

    public string ViPNetAddress { get; set; }
  }
}
