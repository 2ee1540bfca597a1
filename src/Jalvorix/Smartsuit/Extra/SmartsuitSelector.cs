/*
 * Builds one selectable UI entry per live suit reported by SmartsuitReceiver.I and keeps each
 * entry's label and highlight current every frame. New entries are cloned from template under
 * container as more suits appear. Only indices below LiveSuits.Length are refreshed. The entry
 * whose suit name equals actor.HubID is tinted green and the others white. SetSmartsuit reads an
 * entry's label back to choose the actor's hub.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Networking;
using System.Linq;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Extra
{ 


    public class SmartsuitSelector : MonoBehaviour
    {
        public SmartsuitActor actor;
        private List<GameObject> allOptions = new List<GameObject>();
        public GameObject template;
        public Transform container;


        private void Update()
        {
            // Starts at the current entry count, so only suits beyond the existing entries get a
            // clone. For example, 2 entries and 3 live suits clone exactly one entry, for index 2.
            for (int i = allOptions.Count; i < SmartsuitReceiver.I.LiveSuits.Length; i++)
            {
                GameObject go = Instantiate(template);
                go.GetComponentInChildren<UnityEngine.UI.Text>().text = SmartsuitReceiver.I.LiveSuits[i].Suitname;
                go.transform.SetParent(container);
                go.SetActive(true);
                allOptions.Add(go);

            }

            for (int i = 0; i < SmartsuitReceiver.I.LiveSuits.Length; i++)
            {
                if (i < allOptions.Count)
                {
                    if(actor.HubID == SmartsuitReceiver.I.LiveSuits[i].Suitname)
                        allOptions[i].GetComponent<UnityEngine.UI.Image>().color = new Color32(77, 227, 163, 255);
                    else
                        allOptions[i].GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 255);

                    // The label becomes "name - fps", e.g. suit "S01" at 100 fps shows "S01 -
                    // 100", and SetSmartsuit relies on the name coming first.
                    allOptions[i].GetComponentInChildren<UnityEngine.UI.Text>().text = SmartsuitReceiver.I.LiveSuits[i].Suitname + " - " + SmartsuitReceiver.I.LiveSuits[i].Fps;
                }
            }
        }




        public void SetSmartsuit(GameObject caller)
        {
            // Takes the first three characters of the clicked entry's label as the hub id, so suit
            // names are read as three characters and the label must be at least that long or
            // Substring throws.
            actor.SetHubId(caller.GetComponentInChildren<UnityEngine.UI.Text>().text.Substring(0, 3));
        }


    }

}
