/*
 * Zeroes the local scale on each enable and tweens it back to one over showTime, using the chosen
 * ease.
 */
using UnityEngine;

public class AnimationScaleTween : MonoBehaviour
{
    public float showTime = 1f;
    public iTween.EaseType showEase;

    void OnEnable()
    {
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", showTime, "easetype", showEase));
    }
}
