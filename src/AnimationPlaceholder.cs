/*
 * Serializable data holding animation curves, each paired with a binding that names a path,
 * property name and type; PreviewToPlaceholder in AnimationPreviewReader fills it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
class MotionLibraryCurveBinding
{
    public string path;
    public string propertyName;
    public bool isPPtrCurve { get; }
    public bool isDiscreteCurve { get; }
    public Type type { get; set; }
}

[Serializable]
class AnimationPlaceholder
{
    public AnimationBindingCurve[] curveBindings;
}

[Serializable]
class AnimationBindingCurve
{
    public MotionLibraryCurveBinding binding;
    public AnimationCurve curve;
}
