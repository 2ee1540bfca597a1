/// <summary>
/// Turns an integer status into an ErrorInfo with a title, a description and an optional link, and
/// logs the status on every call. -10 is checked first and gives the empty WiFi name message; every
/// other negative value gives the internal error message, so the switch sees only zero and positive
/// codes. Zero reports success, each listed code returns its fixed text, and any unlisted code,
/// such as 0x0011, falls to the default. ErrorInfo's properties are set only in its constructors:
/// the two-argument one leaves Url empty, and the three-argument one calls it before setting Url.
/// </summary>
public static class UsbErrors
{
    public struct ErrorInfo
    {
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Url { get; private set; }

        public ErrorInfo(string title, string description)
        {
            Title = title;
            Description = description;
            Url = "";
        }

        public ErrorInfo(string title, string description, string url) : this(title, description)
        {
            Url = url;
        }
    }

    public static ErrorInfo ToUsbErrorInfo(int status)
    {
        UnityEngine.Debug.Log("USB ERror for : " + status);
        if (status == -10)
            return new ErrorInfo("Empty SSID", "The WiFi name value cannot be empty.");
        if (status < 0)
            return new ErrorInfo("Internal error", "An internal error has occured, please try again.");
        switch (status)
        {
            case 0x0000: return new ErrorInfo("Success", "WiFi settings updated properly.");

            case 0x0002: return new ErrorInfo("Scan command issue", "Scan command issued while module is already associated with an Access Point.");
            case 0x0003: return new ErrorInfo("AP not found", "This Access Point name could not be found. Pick one from the WiFi dropdown.");
            case 0x0004: return new ErrorInfo("Wrong PSK", "Wrong Pre-Shared-Key is issued while the module client tries to join an Access Point with WEP security enabled.");
            case 0x0005: return new ErrorInfo("Invalid band", "Invalid band was selected.");
            case 0x0006: return new ErrorInfo("Association", "Association not done or in unassociated state.");
            case 0x0008: return new ErrorInfo("De authentication", "De authentication received from AP.");
            case 0x0009: return new ErrorInfo("Failed to associate AP", "Failed to associate to Access Point during 'Join'.");
            case 0x000A: return new ErrorInfo("Invalid channel", "Invalid channel for the network.");
            case 0x000E: return new ErrorInfo("Authentication failure", "Authentication failure during 'Join' or Unable to find Access Point during 'Join'.");
            case 0x000F: return new ErrorInfo("Missed beacon", "Missed beacon from AP during 'Join'.");

            case 0x0013: return new ErrorInfo("Non-existent MAC Address", "Non-existent MAC address supplied in 'Disassociate' command.");
            case 0x0014: return new ErrorInfo("Wi-Fi Direct", "Wi-Fi Direct or EAP configuration is not done.");
            case 0x0015: return new ErrorInfo("Memory allocation", "Memory allocation failed or Store configuration check sum failed.");
            case 0x0016: return new ErrorInfo("Information is wrong", "Information is wrong or insufficient in Join command.");

            case 0x0018: return new ErrorInfo("Push button command", "Push button command given before the expiry of previous push button command.");
            case 0x0019: return new ErrorInfo("Access Point", "Access Point not found or Rejoin failure.");

            case 0x001A: return new ErrorInfo("Frequency ", "Frequency not supported.");

            case 0x001C: return new ErrorInfo("EAP configuration failed", "EAP configuration failed.");

            case 0x001E: return new ErrorInfo("Unable to start", "Unable to start Group Owner negotiation.");

            case 0x0020: return new ErrorInfo("Unable to join", "Unable to join the network.");
            case 0x0021: return new ErrorInfo("Incorrect state", "Command given in incorrect state.");
            case 0x0022: return new ErrorInfo("Incorrect operating mode", "command issued in incorrect operating mode.");
            case 0x0023: return new ErrorInfo("Unable to form AP", "Unable to form Access Point.");

            case 0x0024: return new ErrorInfo("Wrong Scan input", "Wrong Scan input parameters supplied to 'Scan' command.");

            case 0x0025: return new ErrorInfo("Command issued", "Command issued during re-join in progress.");
            case 0x0026: return new ErrorInfo("Wrong parameters", "Wrong parameters the command request.");

            case 0x0028: return new ErrorInfo("Wrong PSK length", "PSK length less than 8 bytes or more than 63 bytes.");
            case 0x0029: return new ErrorInfo("Failed to clear", "Failed to clear or to set the Enterprise Certificate.");

            case 0x002D: return new ErrorInfo("WEP key", "WEP key is of wrong length.");
            case 0xFF69: return new ErrorInfo("Invalid command", "Invalid command in sequence.");
            case 0xFF73: return new ErrorInfo("DHCP server", "DHCP server not set in AP mode.");


            case 0x0048: return new ErrorInfo("Authentication timeout", "Authentication timeout occurred.");
            case 0x0049: return new ErrorInfo("Association timeout", "Association timeout occurred.");

            case 0x0010: return new ErrorInfo("Unknown error", "Try reconnecting your USB device and disabling your firewall.\nIf the problem persists, please email support@helpdesk.example", "https://help.helpdesk.example/articles/device-not-appearing");

            //DHCP ERRORS
            case 0xFF9C: return new ErrorInfo("DHCP handshake failure", "Please check your DHCP settings. If you have set DHCP to automatic, please try setting it to manual.\nIf you have set it to Manual mode make sure you have set correct values in the Smartsuit IP input and Gateway fields.", "https://help.helpdesk.example/articles/wifi-settings-fail-to-apply");


            case 0x2C: return new ErrorInfo("Module is internally executing", "Please try disconnecting the hub from all power sources, reconnect it and try again.\nIf the problem persists, please email support@helpdesk.example.");

            case 0x45: return new ErrorInfo("Router denied device", "Please try disconnecting the hub from all power sources, reconnect it and try again.\nIf this doesn't work, your router configuration is most likely denying the device.\nIf the problem persists, please email support@helpdesk.example.");

            default: return new ErrorInfo("Unknown error", "If this continues to occur, write us at support@helpdesk.example.");
        }

    }

}
