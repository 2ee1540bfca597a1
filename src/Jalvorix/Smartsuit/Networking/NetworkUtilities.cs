/*
 * Finds the IPv4 addresses of this machine, either by walking the active network interfaces or by
 * resolving the host name through DNS. It can also pick the local address that shares a /24 prefix
 * with a remote device. Every method builds a fresh list or array per call, and no state is kept
 * between calls.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Jalvorix.Smartsuit.Networking
{
	public static class NetworkUtilities
	{
        internal static IPAddress GetIPFromHost(string host) {
            return null;
        }

        internal static List<IPAddress> MyIpAddresses()
        {
            List<IPAddress> ips = new List<IPAddress>();
            // The list is filled from the interface scan, not from the DNS lookup below.
            foreach (var item in GetIPaddresses(""))
            {
                ips.Add(item);
            }
            return ips;
        }

        internal static IPAddress[] GetIPaddresses(string inNetwork = "")
        {
            List<IPAddress> returnList = new List<IPAddress>();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are down are skipped, so a disconnected adapter adds nothing.
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    // A failure on one interface is logged and the scan goes on to the next, so
                    // one faulty adapter cannot empty the whole result.
                    try
                    {
                        if (networkInterface == null)
                        {
                            UnityEngine.Debug.LogError("Network interface was null...");
                            continue;
                        }

                        if (networkInterface.GetIPProperties() == null)
                        {
                            UnityEngine.Debug.LogError("Network interface ip properties was null...");
                            continue;
                        }

                        if (networkInterface.GetIPProperties().UnicastAddresses == null)
                        {
                            UnityEngine.Debug.LogError("Network interface ip properties unicast addresses was null...");
                            continue;
                        }

                        foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            try
                            {
                                // Only IPv4 unicast addresses are kept, and IPv6 entries are
                                // dropped.
                                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    if (ip == null)
                                    {
                                        UnityEngine.Debug.LogError("Got unicast address which was null...");
                                        continue;
                                    }
                                    returnList.Add(ip.Address);
                                }
                            }
                            catch (System.Exception exce2)
                            {

                                // A failure on a single address skips just that address and keeps
                                // the rest of the interface's addresses.
                                UnityEngine.Debug.LogError("Failed to get ip address\n" + exce2.Message + "\n" + exce2.StackTrace);
                            }
                        }
                    }
                    catch (System.Exception exce)
                    {
                        UnityEngine.Debug.LogError("Failed to get unicast addresses\n" + exce.Message + "\n" + exce.StackTrace);
                    }
                }
            }
            // When no interface is up, or none has an IPv4 address, the result is an empty array.
            return returnList.ToArray();
        }


        internal static List<IPAddress> GetLocalIPAddress()
        {
            var host = Dns.GetHostName();

            List<IPAddress> local = new List<IPAddress>();
            // This resolves the machine's own host name, so the result depends on DNS and
            // hosts-file setup rather than on interface state.
            foreach (IPAddress ip in Dns.GetHostAddresses(host))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    // Each kept address is rebuilt from its text form as a new IPAddress.
                    local.Add(IPAddress.Parse(ip.ToString()));
                }
            }

            return local;
        }

        internal static IPAddress myIpInThisNetWork(IPAddress otherip)
        {
            var myips = GetIPaddresses("");
            // we just want the last sub ip to find the right one, it's usually correct this way.
            var otherBytes = otherip.GetAddressBytes();
            foreach (var via in myips)
            {
                var vB = via.GetAddressBytes();

                // The first three octets are compared, which treats the network as a /24. A device
                // at x.y.z.40 matches a local x.y.z.12 but not x.y.w.12. The first match in
                // interface order wins.
                if (otherBytes[0] == vB[0] &&
                    otherBytes[1] == vB[1] &&
                    otherBytes[2] == vB[2])
                    return via;
            }

            // When nothing shares the prefix, IPAddress.None comes back, never null.
            return IPAddress.None;
        }

    }
}
