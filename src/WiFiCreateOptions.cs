/*
 * Builds one row per scanned network under container by cloning template, and rebuilds all rows
 * whenever the StudioWiFiData changes, skipping the first entry. A clicked row calls Select with
 * its position, which sets the dropdown value, raises OnWiFiSelected with that network and closes
 * the list. Each dropdown change is pushed to every row so its tick follows.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

public class WiFiCreateOptions : MonoBehaviour, IOptionHandler
{
    public StudioDropdown field;
    public StudioWiFiData wifis;
    public WiFiOption template;
    public Transform container;

    public WiFiSelectedEvent OnWiFiSelected = new WiFiSelectedEvent();


    private void Start()
    {
        template.gameObject.SetActive(false);
        CreateOptions();
        field.onValueChanged.AddListener(OnDropdownChange);

        wifis.OnDataChange += Wifis_OnDataChange;
        // Stays hidden unless the dropdown has focus when it starts.
        if (!field.isFocused)
            gameObject.SetActive(false);
    }

    void Wifis_OnDataChange()
    {
        CreateOptions();
    }

    private void OnDropdownChange(int index)
    {
        var options = this.GetComponentsInChildrenPerformance<IOptionSelectable>();
        foreach (var option in options)
        {
            option.OptionSelected(index);
        }
    }

    private void ClearOptions()
    {
        // A row never given an index keeps -1 and survives RemoveOption, which spares the
        // template.
        var options = this.GetComponentsInChildrenPerformance<IOptionSelectable>();
        foreach (var option in options)
        {
            option.RemoveOption();
        }
    }

    public void CreateOptions()
    {
        ClearOptions();

        var index = 0;
        foreach (var wifinfo in wifis)
        {
            // The first is always gone, it's used to reset the widget

            if (index > 0)
            {
                var wifiOption = Instantiate(template);
                wifiOption.transform.SetParent(container, false);
                wifiOption.gameObject.SetActive(true);
                // The index passed is the network's position in wifis, so Select can read
                // wifis.Data with it directly.
                wifiOption.Init(wifinfo, index);

                wifiOption.OptionSelected(field.value);
            }

            index++;
        }
    }

    public void Select(int index)
    {
        field.value = index;

        OnWiFiSelected.Invoke(wifis.Data[index]);
        field.Hide();
    }
}


[System.Serializable]
public class WiFiSelectedEvent : UnityEvent<Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t> { }
