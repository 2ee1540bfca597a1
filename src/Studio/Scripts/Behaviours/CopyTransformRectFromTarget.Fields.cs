/*
 * Serialized settings naming the RectTransform to copy from and per-property offsets for pivot,
 * anchors, offsets and position, plus an unserialized slot for this object's own RectTransform.
 */
using UnityEngine;

namespace Studio.Scripts.Behaviours
{
    public partial class CopyTransformRectFromTarget
    {
        [SerializeField] private RectTransform _target;
        [SerializeField] private Vector2 _pivotOffset;
        [SerializeField] private Vector2 _anchorMaxOffset;
        [SerializeField] private Vector2 _anchorMinOffset;
        [SerializeField] private Vector2 _offsetMaxOffset;
        [SerializeField] private Vector2 _offsetMinOffset;
        [SerializeField] private Vector3 _positionOffset;

        private RectTransform _myTransform;
    }
}
