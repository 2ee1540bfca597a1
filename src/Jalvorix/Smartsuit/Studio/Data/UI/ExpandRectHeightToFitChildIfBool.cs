/*
 * ExpandRectHeightToFitChild variant that takes its expanded state from a BoolVariable. The
 * global:: prefix selects the base class from the Studio.Scripts namespace.
 */
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ExpandRectHeightToFitChildIfBool : global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI.ExpandRectHeightToFitChild
    {
        public BoolVariable Expanded;

        protected override bool IsExpanded => Expanded.Value;
    }
}
