/*
 * Every interval seconds, reads the machine's IP addresses and replaces the shared
 * availableNetworks list with their string forms. The loop runs for the component's lifetime, and
 * the first refresh comes one interval after Start.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class CalculateAvailableNetworks : MonoBehaviour
{
    public StudioStringData availableNetworks;

    /// <summary>
    /// The Inspector keeps the polling delay between half a second and ten seconds.
    /// </summary>
    [Range(0.5f, 10)]
    public float interval;

    void Start()
    {
        StartCoroutine(RefreshList());
    }

    IEnumerator RefreshList()
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);

            RefreshAvailableIPs();
        }
    }

    void RefreshAvailableIPs()
    {
        var ips = NetworkUtilities.GetIPaddresses("");
        var ipsAsString = new List<StringValuable>();
        foreach (var ip in ips)
        {
            ipsAsString.Add(new StringValuable{ value = ip.ToString() });
        }
        // The fresh list is handed over whole rather than added item by item.
        availableNetworks.ResetRange(ipsAsString);
    }
}
