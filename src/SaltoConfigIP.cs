/*
 * Sends an OSC name and recipient address to a configuration URL as a form post. Start lists this
 * machine's IPv4 addresses on Ethernet and Wi-Fi interfaces. OnGUI shows them as buttons while gui
 * is on, toggled by config_key. Pressing one button posts osc_name and that address to config_url
 * through talktosalto. A failed post reopens the panel and shows the error in red under the
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net.NetworkInformation;

public class SaltoConfigIP : MonoBehaviour
{
    public string osc_name = "salto2";
    public string osc_recipient = "192.168.0.115";
    public string config_url = "http://salto.local/";
    public List<KeyValuePair<string,string>> networks;
    public bool gui;
    public KeyCode config_key = KeyCode.I;
    public string err = "";
    // Start is called before the first frame update
    void Start()
    {
        networks = new List<KeyValuePair<string, string>>();
        foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
        {

            // Only Ethernet and wireless interfaces are listed; loopback and other types are
            // skipped.
            if ((( n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) ))
            {
                
                string str = n.Name + " :: ";
                foreach (var a in n.GetIPProperties().UnicastAddresses)
                {
                    
                    // Only IPv4 addresses are kept, each as one pair of interface name and
                    // address, so an interface with two addresses gives two buttons.
                    if(a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        
                        str += a.Address.ToString() + " , ";
                        networks.Add(new KeyValuePair<string, string>(n.Name, a.Address.ToString()));
                        
                    }
                    
                }
                Debug.Log(str);

            }
       }
    }

    // Update is called once per frame
    void Update()
    {
        // The toggle is ignored while Jalvorix.KeyState.KeyEdit is set.
        if (!Jalvorix.KeyState.KeyEdit && Input.GetKeyDown(config_key))
            gui = !gui;
    }

    public IEnumerator talktosalto()
    {
        WWWForm form = new WWWForm();
        form.AddField("osc_name", osc_name);
        form.AddField("osc_recipient", osc_recipient);
        WWW www = new WWW(config_url, form);

        yield return www;
        // On failure the panel is reopened so the error label shows; on success err is cleared.
        if (www.error != null)
        {
            Debug.Log(www.error);
            err = www.error.ToString();
            gui = true;
        }
        else
        {
            err = "";
            Debug.Log(www.text);

        }
    }
    private void OnGUI()
    {
        if (!gui)
            return;
        // A 300 by 300 panel centred on the screen.
        GUILayout.BeginArea(new Rect(Screen.width/2-150, Screen.height/2-150, 300, 300));
        GUILayout.BeginHorizontal();
        GUILayout.Label("URL:");
        config_url = GUILayout.TextField(config_url);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("name:");
        osc_name = GUILayout.TextField(osc_name);
        GUILayout.EndHorizontal();
        foreach(var a in networks)
        {
            if (GUILayout.Button(a.Key+"> "+a.Value))
            {
                osc_recipient = a.Value;
                // The coroutine is started by its name string, so talktosalto must keep that exact
                // name. The panel closes at once, before any reply arrives.
                StartCoroutine("talktosalto");
                gui = false;
            }
        }
        GUI.color = Color.red;
        GUILayout.Label(err);
        GUILayout.EndArea();
    }

}
