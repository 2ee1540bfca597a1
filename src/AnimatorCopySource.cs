/*
 * Holds a pose set built from this object's Animator on Awake, unless the serialized one already
 * has a nonzero hip position; OriginalPose exposes it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorCopySource : MonoBehaviour
{
	public Animator _animator;
	[HideInInspector]
	[SerializeField]
	Jalvorix.Smartsuit.Studio.AnimatorCopyPose.aniset _orig;
	public Jalvorix.Smartsuit.Studio.AnimatorCopyPose.aniset OriginalPose => _orig;

	void Awake()
	{
		if (!_animator)
		{
			_animator = GetComponent<Animator>();
		}
		if (_orig.HipPosition.magnitude == 0)
		{
			_orig.init(_animator);
		}
	}
}
