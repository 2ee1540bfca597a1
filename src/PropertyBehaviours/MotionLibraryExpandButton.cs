/*
 * Toggles between an expand and a collapse icon on each click, starting collapsed; exactly one of
 * the two images is enabled at a time, and IsExpanded reports which.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PropertyBehaviours
{
    public class MotionLibraryExpandButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Image ExpandImage = null;
        [SerializeField]
        private Image CollapseImage = null;

        public bool IsExpanded { get; private set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            Expand(!IsExpanded);
        }

        private void Start()
        {
            Expand(false);
        }

        private void Expand(bool expand)
        {
            IsExpanded = expand;
            ExpandImage.enabled = !expand;
            CollapseImage.enabled = expand;
        }
    }
}
