/*
 * Suit device contract exposing IP address, FPS, TTL, hub version and Wi-Fi API support, plus
 * calibrate, restart, unicast, broadcast and body-dimension get/set.
 */
using UnityEngine;
using TMPro;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit
{
    public interface ISmartsuit
    {
        string IpAddress();

        float FPS { get; }

        float TTL { get; }

        bool SupportsWiFiAPI { get; }

        void Calibrate();

        int HubVersion { get; }

        void Restart();

        void Unicast();

        void Broadcast();

        void SetBodyDimensions(Body body);
        
        Body dimensions { get; }
    }
}
