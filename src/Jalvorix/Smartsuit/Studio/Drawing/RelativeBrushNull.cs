using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Drawing
{
    /// <summary>
    /// A brush that draws nothing until a subclass overrides its columns. DirtyBrush bumps the
    /// refresh id, so drawings that show this brush paint it again. Brushes find scene objects
    /// as Unity objects do.
    /// </summary>
    [Serializable]
    public abstract class RelativeBrushNull : IRelativeBrush
    {
        [NonSerialized] private uint _refreshId;

        public virtual float GetColumnHeight(uint index, float relativeColumn)
        {
            return 0;
        }

        public virtual Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return new Color32(0, 0, 0, 0);
        }

        public virtual bool UseFilling()
        {
            return false;
        }

        public uint RefreshID()
        {
            return _refreshId;
        }

        public float ZeroHeight()
        {
            return 0;
        }

        protected void DirtyBrush()
        {
            _refreshId++;
        }

        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
