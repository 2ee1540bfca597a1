/*
 * Tracks its own RectTransform's rect and reports changes to it. Start caches the rect. On each
 * LateUpdate a detected change updates the cache, then calls the resize hook, the OnResize event,
 * the late hook and the OnLateResize event, in that order, each with the previous and new rect. It
 * also offers mouse helpers measured against that rect.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(RectTransform))]
    public class StudioUIBehavior : StudioBehavior
    {
        public delegate void OnStudioUIBehaviorSizeEvent(Rect prevSize, Rect currSize);

        public delegate void OnStudioUIBehaviorEvent();

        public delegate void OnStudioUIBehaviorPointerEvent(PointerEventData eventData);
        
        public event OnStudioUIBehaviorSizeEvent OnResize;

        public event OnStudioUIBehaviorSizeEvent OnLateResize;

        [HideInInspector]
        public Rect currentSize;

        [HideInInspector]
        public RectTransform myRectTransform;
        

        protected virtual void OnResizeMyTransform(Rect prevSize, Rect currSize)
        {
        }
        
        protected virtual void OnLateResizeMyTransform(Rect prevSize, Rect currSize)
        {
        }

        /// <summary>
        /// Hides the base Start and calls it first. The rect cache must be filled before LateUpdate
        /// compares sizes.
        /// </summary>
        protected void Start()
        {
            base.Start();
            
            myRectTransform = this.GetComponentPerformance<RectTransform>();
            currentSize = myRectTransform.rect;
        }

        /// <summary>
        /// currentSize is replaced before any handler runs, so handlers that read it already see
        /// the new size.
        /// </summary>
        protected void LateUpdate()
        {
            if (HasUISizeChanged())
            {
                var oldSize = currentSize;
                currentSize = myRectTransform.rect;
                OnResizeMyTransform(oldSize, currentSize);

                if (OnResize != null)
                    OnResize(oldSize, myRectTransform.rect);
                
                OnLateResizeMyTransform(oldSize, currentSize);

                if (OnLateResize != null)
                    OnLateResize(oldSize, currentSize);
            }
        }

        /// <summary>
        /// A width change counts only when the new width and height are both non-zero; otherwise
        /// only a height change counts. For example, going from 100x50 to 120x50 is reported,
        /// 100x50 to 0x50 is not, and 100x50 to 100x0 is reported.
        /// </summary>
        bool HasUISizeChanged()
        {
            if (myRectTransform.rect.width == 0 || 
                myRectTransform.rect.height == 0 || 
                currentSize.width == myRectTransform.rect.width)
                {
                    return currentSize.height != myRectTransform.rect.height;
                }

            else
            {
                return true;
            }
        }

        /// <summary>
        /// Subtracts the rect's local xMin, which is relative to the pivot, from the screen-space
        /// mouse x. For example, a rect 200 wide with a centered pivot has xMin -100, so a mouse x
        /// of 300 returns 400.
        /// </summary>
        protected float GetMouseX()
        {
            return Input.mousePosition.x - myRectTransform.rect.xMin;
        }

        /// <summary>
        /// Divides by the cached width. A width of 0 gives infinity or NaN under float division
        /// rather than an exception.
        /// </summary>
        protected float GetMouseXPercentage()
        {
            return GetMouseX() / currentSize.width;
        }
        


    }
    
}
