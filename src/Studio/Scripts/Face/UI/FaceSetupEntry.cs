/*
 * Face row for the setup list; it exposes itself rather than the face as its property and reports
 * gray as its colour.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class FaceSetupEntry : DataViewEntry<Definitions.Face.Face>, IHaveSerializedProperty, IHaveColor
    {
        public object Property => this;

        public void SaveProperty() { }

        public Color MyColor => Color.gray;
    }
}
