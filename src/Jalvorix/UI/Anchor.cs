/*
 * Serializable anchor settings: a target RectTransform, the side to lock and a distance. Target
 * resolves by GameObject.Find on targetName when unset or destroyed, caches the result, and
 * repeats the search on each access while nothing is found.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.UI
{
    [Serializable]
    public struct Anchor
    {
        public string targetName;

        [SerializeField] private RectTransform target;
        public AnchorLock side;

        public RectTransform Target
        {
            get
            {
                if (!target)
                {
                    var myGo = GameObject.Find(targetName);
                    if (myGo)
                    {
                        target = myGo.GetComponentPerformance<RectTransform>();
                    }
                }
                return target;
            }
            set => target = value;
        }
        public float distance;
    }
}
