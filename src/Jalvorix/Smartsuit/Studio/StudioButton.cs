/*
 * Serves as the base for studio buttons. On Start it finds the Button on the same object and adds
 * a listener that calls the virtual OnClick with that button, so a subclass overrides only
 * OnClick. A subclass that overrides Start must call base.Start, or clicks never reach OnClick.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Jalvorix.Smartsuit.Studio {
    [RequireComponent(typeof(Button))]
    public class StudioButton : MonoBehaviour {
        void Update() {
        }

        public virtual void OnClick(Button clicker) {
            Debug.Log(clicker.name + " clicked on " + name);
        }

        public virtual void Start() {
            Button btn = this.GetComponentPerformance<Button>();
            btn.onClick.AddListener(delegate () {
                OnClick(btn);
            });
            Debug.Log(name + " registered OnClick");
        }
    }
}
