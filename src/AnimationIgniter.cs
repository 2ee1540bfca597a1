/*
 * Each time the object is enabled, plays the "alphaPulsate" clip on its Animation component.
 */
using UnityEngine;

public class AnimationIgniter : MonoBehaviour
{
    private Animation myAnimationComponent;

    private void OnEnable()
    {
        myAnimationComponent = GetComponent<Animation>();
        myAnimationComponent.Play("alphaPulsate");
    }
}
