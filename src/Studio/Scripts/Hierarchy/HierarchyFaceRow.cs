/*
 * Shows a face in the hierarchy with its icon and exposes it through IFaceProvider. Each frame it
 * shows the kill control for a face that is live but no longer alive.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyFaceRow : HierarchyRow<Definitions.Face.Face>, IFaceProvider
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;

            public GameObject killFaceObject;
        }

        public UI _ui;

        void LateUpdate () {
            _ui.killFaceObject.SetActive(Value.IsLive && !Value.IsAlive);
        }

        public override Sprite GetSprite()
        {
            return _ui.icon;
        }

        public Definitions.Face.Face Face => Value;
    }
}
