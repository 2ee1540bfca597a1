/*
 * Single on-screen prompt reached through a static instance set in Awake. Show fills the text and
 * labels, picks which buttons appear, sizes and places the panel, and returns the instance so
 * callers can chain OnAcceptCallback and OnRejectCallback. Each button handler hides the panel and
 * runs the matching callback. Only one prompt can be open at a time.
 */
using System.Collections;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class Prompt : MonoBehaviour
    {
        /// <summary>
        /// Tells Show where and how to place the panel. position is the world position, pivot goes
        /// to the RectTransform, and rect.width is used only when fillRectWidth is set.
        /// </summary>
        public struct PromptPlacement
        {
            public Rect rect;
            public bool fillRectWidth;
            public bool fillRectHeight;
            public Vector3 position;
            public Vector2 pivot;
        }
        
        public Text txt;

        public GameObject acceptButton;
        public GameObject rejectButton;

        public Text acceptText;
        public Text rejectText;

        public GameObject okButton;

        private System.Action onAcceptAct;
        private System.Action onRejectAct;

        // placement:
        
        private RectTransform rect;
        /// <summary>
        /// Width captured in Awake and restored by Show whenever fillRectWidth is off, so an
        /// earlier wide prompt does not leave its size behind.
        /// </summary>
        private float originalWidth;
        
        #region singleton
        private static Prompt I;
        private void Awake()
        {
            I = this;
            Hide();
            rect = this.GetComponentPerformance<RectTransform>();
            originalWidth = rect.rect.width;
        }

        #endregion

        public static Prompt Show(string text, string option1, string option2, PromptPlacement placement)
        {
            if (I.gameObject.activeSelf)
            {
                throw new UnityException("Prompt is already open... close it before opening it again");
            }
            
            I.gameObject.SetActive(true);
            I.onAcceptAct = null;
            I.onRejectAct = null;
            I.txt.text = text;
            I.acceptText.text = option1;
            I.rejectText.text = option2;
            // A null label hides its button; with both labels null only the OK button shows, and
            // it just hides the prompt.
            I.acceptButton.SetActive(option1 != null);
            I.rejectButton.SetActive(option2 != null);
            I.okButton.SetActive(option1 == null && option2 == null);

            I.rect.pivot = placement.pivot;
            
            if (placement.fillRectWidth)
            {
                I.rect.sizeDelta = new Vector2(placement.rect.width, I.rect.sizeDelta.y);
            }
            else
            {
                I.rect.sizeDelta = new Vector2(I.originalWidth, I.rect.sizeDelta.y);
            }
            
            // Position is set now and again one frame later by PositionEnum. The coroutine starts
            // after SetActive(true) because Unity cannot start coroutines on an inactive object.
            I.transform.position = placement.position;
            
            // this is executed in a long frame....
            I.StartCoroutine(I.PositionEnum(placement.position));
            
            UIScaler.I.BringToFront(I.transform);
            
            return I;
        }

        public Prompt OnAcceptCallback(System.Action act)
        {
            // Show clears the callbacks, so a later Show that does not set them runs none of the
            // old ones.
            onAcceptAct = act;
            return this;
        }

        public Prompt OnRejectCallback(System.Action act)
        {
            onRejectAct = act;
            return this;
        }

        /// <summary>
        /// Long spaced calculations cause Layout to set this item incorrectly  (Try to set the position on the end of a long frame... )
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private IEnumerator PositionEnum(Vector3 position)
        {
            yield return null;
            // Required in editor...>
            transform.position = position;
        }

        public void OnAccept()
        {
            // Hiding before the callback lets the callback open a new prompt without hitting the
            // already-open exception.
            Hide();
            onAcceptAct?.Invoke();
        }

        public void OnReject()
        {
            Hide();
            onRejectAct?.Invoke();
        }

        public void OnOK()
        {
            Hide();
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
