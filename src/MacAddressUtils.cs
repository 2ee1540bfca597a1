/*
 * Picks a MAC address meant to stay the same between runs. It scans the network interfaces, drops
 * those whose name or address prefix marks them as virtual, and prefers the first Ethernet-type
 * interface over the first Wi-Fi one. KnownVirtualName and KnownVirtualMACPrefix are the two
 * filters GetMostReliableMAC applies before it considers an interface.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;

public static class MacAddressUtils
{

    public static bool KnownVirtualName(string name)
    {
        // Lower-casing makes the substring match case-insensitive, so a name containing "VPN" or
        // "Virtual" anywhere counts as virtual.
        string lowerCaseName = name.ToLower();
        return (
            lowerCaseName.Contains("virtual") ||
            lowerCaseName.Contains("vmware") ||
            lowerCaseName.Contains("vpn") ||
            lowerCaseName.Contains("parallels")
            );
    }

    public static bool KnownVirtualMACPrefix(string mac)
    {
        // Addresses shorter than six characters have no full prefix to compare, so they are not
        // treated as virtual.
        if (mac.Length < 6)
        {
            return false;
        }
        // The first six hex digits are compared exactly, so the address must be upper-case and
        // free of separators like the set entries, which is the form PhysicalAddress.ToString
        // produces.
        string prefix = mac.Substring(0, 6);

        // Holds 18 fixed prefixes and is rebuilt on every call.
        HashSet<string> knownPrefixes = new HashSet<string>();
        knownPrefixes.Add("000569");
        knownPrefixes.Add("000C29");
        knownPrefixes.Add("005056");
        knownPrefixes.Add("001C42");
        knownPrefixes.Add("0003FF");
        knownPrefixes.Add("000F4B");
        knownPrefixes.Add("00163E");
        knownPrefixes.Add("080027");
        knownPrefixes.Add("001307");
        knownPrefixes.Add("0013BE");
        knownPrefixes.Add("0021F6");
        knownPrefixes.Add("00240B");
        knownPrefixes.Add("00A0B1");
        knownPrefixes.Add("00E0C8");
        knownPrefixes.Add("545200");
        knownPrefixes.Add("18922C");
        knownPrefixes.Add("3CF392");
        knownPrefixes.Add("0A0027");

        return knownPrefixes.Contains(prefix);
    }


    // Try to always return the same MAC
    public static string GetMostReliableMAC(bool logging = false)
    {
        string firstCTMacAddress = null; // Ethernet
        string firstWiFiMacAddress = null; // Wi-Fi

        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {

            // PhysicalAddress.ToString gives upper-case hex digits with no separators, and an
            // empty string for an interface without a hardware address.
            string currentMacAddress = networkInterface.GetPhysicalAddress().ToString();
            if (!string.IsNullOrEmpty(currentMacAddress))
            {
                // A six-byte address gives twelve digits; anything shorter is skipped.
                if (currentMacAddress.Length < 12)
                    continue;

                NetworkInterfaceType networkInterfaceType = networkInterface.NetworkInterfaceType;
                if (KnownVirtualName(networkInterface.Name) || KnownVirtualMACPrefix(currentMacAddress))
                {
                    if (logging)
                    {
                        Debug.Log(string.Format(
                        "{0}: Type: {1} MAC: {2} <----- VIRTUAL (IGNORE)",
                        networkInterface.Name,
                        networkInterface.NetworkInterfaceType,
                        networkInterface.GetPhysicalAddress()));

                    }
                    continue;
                }

                // Only the first Ethernet-type interface is kept. A later one fails this test and,
                // not being Wi-Fi, falls through to the plain log line.
                if (firstCTMacAddress == null && (
                    networkInterfaceType == NetworkInterfaceType.Ethernet ||
                    networkInterfaceType == NetworkInterfaceType.Ethernet3Megabit ||
                    networkInterfaceType == NetworkInterfaceType.GigabitEthernet ||
                    networkInterfaceType == NetworkInterfaceType.FastEthernetFx ||
                    networkInterfaceType == NetworkInterfaceType.FastEthernetT))
                {
                    if (logging)
                    {
                        Debug.Log(string.Format(
                        "{0}: Type: {1} MAC: {2} <----- THIS ETHERNET",
                        networkInterface.Name,
                        networkInterface.NetworkInterfaceType,
                        networkInterface.GetPhysicalAddress()));

                    }
                    firstCTMacAddress = currentMacAddress;
                }
                else if (firstWiFiMacAddress == null && networkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (logging)
                    {
                        Debug.Log(string.Format(
                        "{0}: Type: {1} MAC: {2} <----- THIS WIFI",
                        networkInterface.Name,
                        networkInterface.NetworkInterfaceType,
                        networkInterface.GetPhysicalAddress()));

                    }
                    firstWiFiMacAddress = currentMacAddress;
                }
                else if (logging)
                {
                    Debug.Log(string.Format(
                        "{0}: Type: {1} MAC: {2}",
                        networkInterface.Name,
                        networkInterface.NetworkInterfaceType,
                        networkInterface.GetPhysicalAddress()));

                }
            }
        }
        // Ethernet wins over Wi-Fi. With neither found, for instance when every adapter is
        // filtered as virtual, the result is null. The pick also depends on the order in which the
        // system lists interfaces.
        return firstCTMacAddress != null ? firstCTMacAddress : firstWiFiMacAddress != null ? firstWiFiMacAddress : null;
    }

}
