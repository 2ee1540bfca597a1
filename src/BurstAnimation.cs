/*
 * Each time the object is enabled, plays the "burstanim1" clip on its Animation component.
 */
using UnityEngine;

public class BurstAnimation : MonoBehaviour
{
    private Animation myAnimationComponent;

    private void OnEnable()
    {
        myAnimationComponent = GetComponent<Animation>();
        myAnimationComponent.Play("burstanim1");
    }
}
