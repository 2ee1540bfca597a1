/*
 * Opens a fixed web page in the system browser when urlLinkOrWeb is called, for example from a UI
 * button.
 */
using UnityEngine;

public class UrlUpdateSoftware : MonoBehaviour
{
    public void urlLinkOrWeb() {
        Application.OpenURL("https://www.vendor.example/en/");
   }
}
