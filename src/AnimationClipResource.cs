/*
 * Abstract base for an AnimationClip held in a lazily fetched resource.
 */
using UnityEngine;

abstract class AnimationClipResource : ArbitaryResource<AnimationClip>
{

}
