/*
 * Base class for UDP forwarding modules. It owns the UdpClient, the target IP list parsed from the
 * studio_forward_ip setting, the port and the _forward switch. Start creates the client, parses
 * the IPs, calls the subclass hook OnModuleStarted, and only then listens for forward changes.
 * License changes and attempts to enable forwarding switch _forward off when the license
 * comparison fails. Subclasses check ShouldForward before calling SendData with a target and port.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Networking
{
    public abstract class StudioUDPForward : StudioBehavior
    {
        private UdpClient client;
        public IntVariable port;

        [SerializeField] protected BoolReference rawData;
        public string[] ip = new string[] {"127.0.0.1"};
        private Notification notif;
        
        public LicenseVariable license;

        public CompareLicenseGenericInt licenseForwardingState;
        [SerializeField] protected BoolVariable _forward;

        private void Awake()
        {
            license?.OnChange.AddListener(UpdateLicense);
        }


        protected void Start()
        {
            base.Start();
            client = new UdpClient();
            ParseIP();
            OnModuleStarted();
            // The listener is added after OnModuleStarted, so changes made inside that hook do not
            // reach OnForwardChange.
            _forward.OnChange.AddListener(OnForwardChange);
        }

        private void OnForwardChange(bool newValue)
        {
            if (_forward.Value)
            {
                // A null licenseForwardingState counts as failing, because ?. yields null and null
                // != true. Turning forwarding on is then reverted at once.
                if (licenseForwardingState?.Pass() != true)
                {
                    _forward.Value = false;
                    return;
                }
            }
        }

        protected virtual void OnModuleStarted()
        {
        }
        

        void UpdateLicense(TeamLicense license)
        {
            // Runs on every license change. If the check fails, forwarding is switched off and the
            // studio_forward_raw setting is reset to 0.
            if (licenseForwardingState?.Pass() != true)
            {
                _forward.Value = false;
                SetSetting(SolutionSettingsManager.Setting.studio_forward_raw, 0);
            }
        }

        void ParseIP()
        {
            string ipss = GetSetting<string>(SolutionSettingsManager.Setting.studio_forward_ip);
            // Example: "a;b;;a" splits to [a, b, a] with the empty entry dropped, and becomes [a,
            // b] after Distinct. Without a semicolon the whole string, even an empty one, is a
            // single entry, which ValidIP later rejects if it does not parse.
            if (ipss.Contains(";"))
            {
                ip = ipss.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                ip = new string[] {ipss};
            }

            ip = ip.DistinctSlow().ToArraySlow();
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_forward_ip)
            {

                ParseIP();
            }
        }

        protected void OnDestroy()
        {
            base.OnDestroy();
            // The client is nulled after closing, so any send after OnDestroy throws.
            client.Close();
            client = null;
            _forward.OnChange.RemoveListener(OnForwardChange);
        }

        public void ForwardCustomData(byte[] data)
        {
            // Sends to every valid IP on the shared port, and only while forwarding is on.
            ip.WhereAndAct(p => _forward.Value && ValidIP(p, port.Value),
                (p) => client.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(p), port.Value)));
        }
        
        protected void SendData(byte[] data)
        {
            ip.WhereAndAct(p => _forward.Value && ValidIP(p, port.Value),
                (p) => client.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(p), port.Value)));
        }

        private bool ValidIP(string ip, int port)
        {
            // Port 0 is always invalid. The receiver's range check is inclusive at both ends, and
            // "localhost" never parses as an address, so it fails below on any port.
            if(port == 0) return false;
            if (SmartsuitReceiver.I.portRangeStart <= port && SmartsuitReceiver.I.portRangeEnd >= port &&
                (ip == "127.0.0.1" || ip == "localhost")) return false;
            return IPAddress.TryParse(ip, out _);
        }
        
        
        protected bool ShouldForward(string ip, int port)
        {
            if (false == ValidIP(ip, port))
            {
                // At most one alert is kept in notif. It is cancelled once a valid target is seen,
                // unless it is already closing.
                if (!notif)
                {
                    notif = ShowNotification(new NotificationOptions(
                            "Can't forward to localhost when the forward and streaming port are the same or port is 0.", false,
                            type: NotificationType.ALERT)
                    );
                }

                return false;
            }
            else
            {
                if (notif)
                {
                    if (!notif.Closing)
                    {
                        notif.Cancel(true);
                    }
                }
            }

            return true;
        }

        protected void SendData(string ip, byte[] data, int port)
        {
            // Addresses that don't parse are dropped without sending or logging.
            if (IPAddress.TryParse(ip, out var addr))
            {
                client.Send(data, data.Length, new IPEndPoint(addr, port));
            }
        }
    }
}
