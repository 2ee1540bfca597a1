/*
 * Collects IPv4 addresses of up Ethernet or wireless interfaces whose names match, logging each
 * description and name. The list stays local to GetNetworks, and the context-menu entry runs it.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace Jalvorix.Network
{
	public class WiFiUtil : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		}

		public void GetNetworks()
		{
			List<IPAddress> ad = new List<IPAddress>();
			foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (netInterface.OperationalStatus == OperationalStatus.Up )
				{
					
					if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
					{
						foreach (UnicastIPAddressInformation ip in netInterface.GetIPProperties().UnicastAddresses)
						{
							if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
							{
								
								// Name matching is case-sensitive, and an interface with several
								// IPv4 addresses is logged once per address.
								if (netInterface.Name.Contains("Ethernet") || netInterface.Name.Contains("WiFi") || netInterface.Name.Contains("Wi-Fi"))
								{
									ad.Add(ip.Address);
									Debug.Log(netInterface.Description + ", " + netInterface.Name);
								}
							}
						}
					}
				}
			}
		}

		[ContextMenu("fisk network")]
		public void myNetwork()
		{
			GetNetworks();
		}
	}
}
