/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class PoseManagerHand : MonoBehaviour
{
	void Start()
    {
    }

	void Update()
    {
    }
}
