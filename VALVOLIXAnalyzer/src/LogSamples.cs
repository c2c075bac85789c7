/*
 * Supplies a fixed set of raw log lines in several layouts: web-server access and error lines, a
 * syslog-style daemon line, key=value firewall records and firewall lines tagged with a
 * percent-prefixed message code. GetSamples joins four private builders into one list, and each
 * builder constructs a new list per call, so a caller may change the result without affecting
 * later calls.
 */
using System.Collections.Generic;

namespace VALVOLIX.Analyzer
{
    public static class LogSamples
    {
        /// <summary>
        /// Concatenates the groups in a fixed order: web-server lines, then the daemon line, then
        /// key=value firewall records, then the tagged firewall lines. With the current data that
        /// is 7 + 1 + 3 + 5 = 16 lines.
        /// </summary>
        public static List<string> GetSamples()
        {
            // The list from ApacheLogs serves as the accumulator and AddRange copies the other
            // groups into it. This relies on ApacheLogs building a new list on each call.
            List<string> list = ApacheLogs();
            list.AddRange(RedHatLogs());
            list.AddRange(ClavisterFirewallLog());
            list.AddRange(CiscoPIXLog());
			return list;
        }

        /// <summary>
        /// Mixes three layouts in one group: access lines with a quoted request followed by status
        /// and size, error lines with a bracketed date and severity tag, and one line with a
        /// leading angle-bracket priority and a process id.
        /// </summary>
        private static List<string> ApacheLogs()
		{
            return new List<string>
            {
                "64.242.88.10 - - [07/Mar/2004:16:23:12 -0800] \"GET /twiki/bin/oops/TWiki/AppendixFileSystem?template=oopsmore&param1=1.12&param2=1.12 HTTP/1.1\" 200 11382",
                "64.242.88.10 - - [07/Mar/2004:16:24:16 -0800] \"GET /twiki/bin/view/Main/JohnExample HTTP/1.1\" 200 4924",
                "[Sun Mar 7 16:02:00 2004] [notice] Apache/1.3.29 (Unix) configured -- resuming normal operations",
                "[Sun Mar 7 16:02:00 2004] [info] Server built: Feb 27 2004 13:56:37",
                "[Sun Mar 7 16:02:00 2004] [notice] Accept mutex: sysvsem (Default: sysvsem)",
                "[Sun Mar 7 16:05:49 2004] [info] [client 64.242.88.10] (104)Connection reset by peer: client stopped connection before send body completed",
                "<11>httpd[31628]: [error] [client 192.168.92.91] File does not exist: /usr/local/installed/apache/htdocs/squirrelmail/_vti_inf.html in 29-Mar 15:18:20.50 from 192.168.92.1",
            };
		}


        /// <summary>
        /// Each line starts with a date-time and a colon, then a percent-prefixed tag of the form
        /// %NAME-digit-number, then free text. Two tag families appear.
        /// </summary>
        private static IEnumerable<string> CiscoPIXLog()
        {
            return new List<string>
			{
                "Mar 29 2004 09:56:53: %PIX-4-106023: Deny icmp src outside:Some-Cisco dst inside:10.0.0.187 (type 3, code 1) by access-group \"outside_access_in\"",
                "Mar 29 2004 09:56:53: %PIX-6-302006: Teardown UDP connection for faddr 194.114.201.14/46474 gaddr 10.0.0.187/53 laddr 192.168.0.2/53",
                "Mar 29 2004 09:56:53: %PIX-6-302005: Built UDP connection for faddr 194.114.201.14/46474 gaddr 10.0.0.187/53 laddr 192.168.0.2/53",

                "Aug 24 2007 08:54:31: %ASA-4-500004: Invalid transport field for protocol=TCP, from 192.168.208.63/46856 to 192.168.150.77/0",
                "Aug 24 2007 08:54:48: %ASA-4-106023: Deny tcp src outside:192.168.208.63/46857 dst inside:192.168.150.77/443 by access-group \"OUTSIDE\" [0x5063b82f, 0x0]",
            };
        }

        /// <summary>
        /// Records are an 'EFW:' prefix, a category word and space-separated key=value pairs. One
        /// value is quoted and contains spaces and parentheses, so a plain split on spaces would
        /// break it apart.
        /// </summary>
        private static IEnumerable<string> ClavisterFirewallLog()
        {
            return new List<string>
			{
                "EFW: SYSTEM: startup=normal corever=8.30.01 uptime=0 cfgfile=FWCore.cfg cfgver=333 previous_shutdown=\"Unknown reason ('shutdown.txt' is empty)\"",
                "EFW: DROP: prio=6 rule=Access_22 reason=disallowed_source_ip recvif=ext srcip=192.117.119.81 destip=3.4.5.6 ipproto=TCP ipdatalen=28 srcport=2633 destport=24 tcphdrlen=28 syn=1",
                "EFW: CONN: prio=1 rule=MailAllow conn=open connipproto=TCP connrecvif=int connsrcip=1.2.3.4 connsrcport=3359 conndestif=aux conndestip=2.3.4.5 conndestport=143",
            };
        }

        /// <summary>
        /// A single syslog-style line: month, day, time and host, then a process name with its id
        /// in square brackets, then the message.
        /// </summary>
        private static IEnumerable<string> RedHatLogs()
        {
            return new List<string>
			{
                "Mar 12 12:27:03 server3 named[32173]: lame server resolving 'jakarta5.wasantara.net.id' (in 'wasantara.net.id'?): 202.159.65.171#53",
            };
        }
	}
}
