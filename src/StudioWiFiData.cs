/*
 * Data source, creatable from the asset menu, holding USB_scan_info_t entries. Init does nothing.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;

[CreateAssetMenu(fileName = "WiFis.Asset", menuName = "Studio/Sources/Wifi data", order = 2)]
public class StudioWiFiData  : StudioDataSource<USB_scan_info_t>
{
	public override void Init()
	{
	}
}
