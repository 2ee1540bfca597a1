/*
 * Opens a URL in the system browser when clicked, then raises an event carrying that URL. It also
 * forwards pointer enter and exit events to the Button on the same object, so the Button's hover
 * visuals still react. While the pointer is over it, LateUpdate asks MouseManager to show the
 * pointer cursor on every frame.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class GoToURL : MonoBehaviour, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler
    {
        [SerializeField] private UnityEventString _onUrlOpen;
        
        public string url;
        
        public bool changeCursor = true;
        
        private bool hovering;

        /// <summary>
        /// Cached in Start. The pointer handlers rely on it, so they assume Start has already run.
        /// </summary>
        Button btn;
        // Use this for initialization
        void Start()
        {
            btn = this.GetComponentPerformance<Button>();
        }
        
        /// <summary>
        /// Sets the hover flag that LateUpdate reads, then passes the event on to the Button's own
        /// handler.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
            btn.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
            btn.OnPointerExit(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OpenURL();
        }

        /// <summary>
        /// Changes only the stored URL. The new value is used on the next click or OpenURL call.
        /// </summary>
        public void SetUrl(string newUrl)
        {
            url = newUrl;
        }

        /// <summary>
        /// Runs every frame while the pointer hovers, so the pointer cursor is applied again after
        /// anything else has changed it. It is skipped when changeCursor is off or no MouseManager
        /// exists.
        /// </summary>
        void LateUpdate()
        {
            if (changeCursor && hovering && MouseManager.I)
                MouseManager.I.SetPointer();
        }

        /// <summary>
        /// The event fires after the URL has been opened and receives the same URL string.
        /// </summary>
        public void OpenURL()
        {
            Application.OpenURL(url);
            _onUrlOpen.Invoke(url);
        }
    }
}
