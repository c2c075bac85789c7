/*
 * Decides whether a command line is on a fixed allow list. Exact commands are compared without
 * regard to case. Templated commands are compiled once into anchored, case-insensitive regular
 * expressions, in which the %IP% and %DNS% placeholders accept an address or a host name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using VALVOLIX.Common.Abstract.Validators;
using VALVOLIX.Common.Constants;

namespace VALVOLIX.Common.Validators
{
  public sealed class CmdCommandsValidator : ICmdCommandsValidator
  {
    private readonly List<string> commands;
    private readonly List<Regex> regexCommands;

    private const string IpPattern =
      @"(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)){3}";

    /// <summary>
    /// Matches a host name made of dot-separated labels. Each label has 1 to 63 letters, digits or
    /// hyphens and neither starts nor ends with a hyphen.
    /// </summary>
    private const string DnsPattern =
      @"([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])(\.([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9]))*";

    public CmdCommandsValidator()
    {
      var singleCommands = new List<string>
      {
        CmdCommands.DriverQuery,
        CmdCommands.NetListOfNetworkDisks,
        CmdCommands.NetstatListeningTcpConnections,
        CmdCommands.NetstatTcpConnections,
        CmdCommands.NetstatUdpConnections,
        CmdCommands.QuerySession,
        CmdCommands.RouteTableIPv4,
        CmdCommands.RouteTableIPv6,
        CmdCommands.WmicListOfAutorunApplications,
        CmdCommands.WmicListOfHardDiskDrives,
        CmdCommands.WmicListOfInstalledProducts,
        CmdCommands.WmicListOfNetworkInterfaces,
        CmdCommands.WmicListOfShareFolders
      };

      var regexTemplates = new List<string>
      {
        CmdCommands.NslookupAuthoritativeDnsUsingDefaultServerTemplate,
        CmdCommands.NslookupAuthoritativeDnsUsingServerIpTemplate,
        CmdCommands.NslookupDnsUsingDefaultServerTemplate,
        CmdCommands.NslookupDnsUsingServerIpTemplate,
        CmdCommands.NslookupEmailServersUsingDefaultServerTemplate,
        CmdCommands.NslookupEmailServersUsingServerIpTemplate,
        CmdCommands.NslookupIpUsingDefaultServerTemplate,
        CmdCommands.NslookupIpUsingServerIpTemplate,
        CmdCommands.NslookupListOfActiveDirectoryDomainControllersTemplate,
        CmdCommands.PingTemplate,
        CmdCommands.TraceRouteTemplate
      };

      // Template text is matched literally: it is escaped, then %IP% and %DNS% are replaced by
      // their patterns and the whole is wrapped in ^...$.
      regexCommands = regexTemplates.Select(x =>
        new Regex("^" + Regex.Escape(x).Replace("%IP%", IpPattern).Replace("%DNS%", DnsPattern) + "$",
          RegexOptions.Compiled | RegexOptions.IgnoreCase)).ToList();

      // The commands are stored in lower case, so IsValid can compare them with command.ToLower().
      commands = singleCommands.Select(x => x.ToLower()).ToList();
    }

    /// <summary>
    /// Exact entries are checked before any pattern, and the first template that matches accepts
    /// the command. A null command throws at ToLower.
    /// </summary>
    public bool IsValid(string command)
    {
      if (commands.Contains(command.ToLower())) return true;

      foreach (var regex in regexCommands)
      {
        if (regex.IsMatch(command)) return true;
      }

      return false;
    }
  }
}
