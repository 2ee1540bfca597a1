/*
 * One row in the network list. Init gives it a scan result and its position, LateUpdate redraws
 * the label every frame and shows the tick when the index last pushed by OptionSelected matches,
 * and a click reports the position to the nearest parent IOptionHandler.
 */
using Jalvorix.Smartsuit.Usb;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class WiFiOption : MonoBehaviour, IOptionSelectable
{
    private Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t wifi;
    private int index = -1;
    /// <summary>
    /// Starts at -2 so that no row, not even one left at -1, shows a tick.
    /// </summary>
    private int selectedIndex = -2;
    [SerializeField] GameObject tick;
    [SerializeField] Text title;

    public void Init(Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t wifi, int index)
    {
        this.wifi = wifi;
        this.index = index;
    }

    private void LateUpdate()
    {
        title.text = wifi.AsValue();
        tick.SetActive(index == selectedIndex);
    }


    public void OnClick()
    {
        this.GetComponentInParentPerformance<IOptionHandler>().Select(this.index);
    }

    public void OptionSelected(int index)
    {
        this.selectedIndex = index;
    }

    public void RemoveOption()
    {
        if (this.index >= 0)
            Destroy(gameObject);
    }
}
