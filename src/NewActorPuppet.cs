using UnityEngine;
using static Puppet;

/// <summary>
/// Empty behaviour with no pose logic.
/// </summary>
public class NewActorPuppet : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
