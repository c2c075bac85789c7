using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Helpers.Utils.Network
{
    /// <summary>
    /// Адреса и MAC работающих сетевых интерфейсов (кроме петлевого).
    /// </summary>
    public static class IpAddressHelper
    {
        /// <summary>
        /// MAC of the first interface that has an IPv4 address, as AA-BB-CC-DD-EE-FF; empty when there is none.
        /// </summary>
        public static string GetMacByIp()
        {
            var networkInterface = GetInterfaces().FirstOrDefault();
            return networkInterface == null
                ? string.Empty
                : string.Join("-", networkInterface.GetPhysicalAddress().GetAddressBytes().Select(x => x.ToString("X2")));
        }

        /// <summary>
        /// The IPv4 addresses of the interfaces, sorted, separated by commas.
        /// </summary>
        public static string GetIpAddresses()
        {
            return string.Join(",", GetInterfaces()
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(x => x.Address.ToString())
                .Distinct()
                .OrderBy(x => x));
        }

        private static IOrderedEnumerable<NetworkInterface> GetInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Where(x => x.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                .OrderBy(x => x.Name);
        }
    }
}
