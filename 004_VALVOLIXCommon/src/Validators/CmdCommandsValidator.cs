using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALVOLIX.Common.Abstract.Validators;

namespace VALVOLIX.Common.Validators
{
  /// <summary>
  /// A command passes only if it equals one fixed entry, ignoring case, or fully matches one
  /// template.
  /// </summary>
  public sealed class CmdCommandsValidator : ICmdCommandsValidator
  {
    private readonly List<string> commands;
    private readonly List<Regex> regexCommands;

    private const string IpPattern =
      @"(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)){3}";

    /// <summary>
    /// Dot-separated labels of up to 63 letters, digits or hyphens. A label cannot start or end
    /// with a hyphen.
    /// </summary>
    private const string DnsPattern =
      @"([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])(\.([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]{0,61}[a-zA-Z0-9]))*";

    public CmdCommandsValidator()
    {
      var singleCommands = new List<string>
      {
        "driverquery",
        "net use",
        "netstat -nabop tcp | findstr LISTENING",
        "netstat -nabop tcp",
        "netstat -nabop udp",
        "query session",
        "route print -4",
        "route print -6",
        "wmic startup get Name,Location,User",
        "wmic diskdrive get Model,Description,Status",
        "wmic product get Name,Version,Vendor",
        "wmic nic get Name,NetEnabled",
        "wmic share"
      };

      var regexTemplates = new List<string>
      {
        @"nslookup -q=ns %DNS%",
        @"nslookup -q=ns %DNS% %IP%",
        @"nslookup %DNS%",
        @"nslookup %DNS% %IP%",
        @"nslookup -q=mx %DNS%",
        @"nslookup -q=mx %DNS% %IP%",
        @"nslookup -q=ptr %IP%",
        @"nslookup -q=ptr %IP% %IP%",
        @"nslookup -type=srv _ldap._tcp.%DNS% | findstr ""internet address""",
        @"ping %IP%",
        @"tracert -d %IP%"
      };

      // Template text is matched literally: it is escaped, then %IP% and %DNS% are replaced by
      // their patterns and the whole is wrapped in ^...$.
      regexCommands = regexTemplates.Select(x =>
        new Regex("^" + Regex.Escape(x).Replace("%IP%", IpPattern).Replace("%DNS%", DnsPattern) + "$",
          RegexOptions.Compiled | RegexOptions.IgnoreCase)).ToList();

      commands = singleCommands.Select(x => x.ToLower()).ToList();
    }

    public bool IsValid(string command)
    {
      // The fixed list needs an exact match, so extra or missing spaces fail. A null command
      // throws.
      if (commands.Contains(command.ToLower())) return true;

      foreach (var regex in regexCommands)
      {
        if (regex.IsMatch(command)) return true;
      }

      return false;
    }
  }
}
