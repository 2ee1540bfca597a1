/*
 * Each frame, this object's RectTransform copies a target RectTransform's pivot, anchors, offsets
 * and world position, with a fixed offset added to each.
 */
using UnityEngine;

namespace Studio.Scripts.Behaviours
{
    public partial class CopyTransformRectFromTarget : MonoBehaviour
    {
        private void Start()
        {
            _myTransform = GetComponent<RectTransform>();
        }

        private void LateUpdate()
        {
            _myTransform.pivot = _target.pivot + _pivotOffset;
            _myTransform.anchorMax = _target.anchorMax + _anchorMaxOffset;
            _myTransform.anchorMin = _target.anchorMin + _anchorMinOffset;
            _myTransform.offsetMax = _target.offsetMax + _offsetMaxOffset;
            _myTransform.offsetMin = _target.offsetMin + _offsetMinOffset;
            // Position is written last, so it decides the final placement after the anchor and
            // offset writes.
            _myTransform.position = _target.position + _positionOffset;
        }
    }
}
