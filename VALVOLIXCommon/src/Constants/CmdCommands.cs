/*
 * Holds fixed command lines for Windows tools such as netstat, nslookup, route, tracert, ping,
 * wmic, net and query, some of them piped through findstr. Names ending in Template contain %DNS%
 * and/or %IP% markers, and nothing in this class fills them in.
 */
namespace VALVOLIX.Common.Constants
{
    public static class CmdCommands
    {
        public const string DriverQuery = "driverquery";
        public const string NetListOfNetworkDisks = "net use";
        /// <summary>
        /// This is the TCP listing filtered to lines containing LISTENING, and the pipe needs a
        /// shell such as cmd to run.
        /// </summary>
        public const string NetstatListeningTcpConnections = "netstat -nabop tcp | findstr LISTENING";
        /// <summary>
        /// The flags give numeric addresses (-n), all connections (-a), the owning executable (-b)
        /// and the process id (-o), limited to TCP (-p tcp).
        /// </summary>
        public const string NetstatTcpConnections = "netstat -nabop tcp";
        public const string NetstatUdpConnections = "netstat -nabop udp";
        public const string NslookupAuthoritativeDnsUsingDefaultServerTemplate = "nslookup -q=ns %DNS%";
        public const string NslookupAuthoritativeDnsUsingServerIpTemplate = "nslookup -q=ns %DNS% %IP%";
        public const string NslookupDnsUsingDefaultServerTemplate = "nslookup %DNS%";
        public const string NslookupDnsUsingServerIpTemplate = "nslookup %DNS% %IP%";
        public const string NslookupEmailServersUsingDefaultServerTemplate = "nslookup -q=mx %DNS%";
        public const string NslookupEmailServersUsingServerIpTemplate = "nslookup -q=mx %DNS% %IP%";
        public const string NslookupIpUsingDefaultServerTemplate = "nslookup -q=ptr %IP%";
        /// <summary>
        /// %IP% appears twice, once as the address to look up and once as the server. A replace-all
        /// substitution gives both the same value.
        /// </summary>
        public const string NslookupIpUsingServerIpTemplate = "nslookup -q=ptr %IP% %IP%";
        /// <summary>
        /// findstr with a quoted two-word string matches lines that contain either word.
        /// </summary>
        public const string NslookupListOfActiveDirectoryDomainControllersTemplate = "nslookup -type=srv _ldap._tcp.%DNS% | findstr \"internet address\"";
        public const string PingTemplate = "ping %IP%";
        public const string QuerySession = "query session";
        public const string RouteTableIPv4 = "route print -4";
        public const string RouteTableIPv6 = "route print -6";
        public const string TraceRouteTemplate = "tracert -d %IP%";
        public const string WmicListOfAutorunApplications = "wmic startup get Name,Location,User";
        public const string WmicListOfHardDiskDrives = "wmic diskdrive get Model,Description,Status";
        public const string WmicListOfInstalledProducts = "wmic product get Name,Version,Vendor";
        public const string WmicListOfNetworkInterfaces = "wmic nic get Name,NetEnabled";
        public const string WmicListOfShareFolders = "wmic share";
    }
}
