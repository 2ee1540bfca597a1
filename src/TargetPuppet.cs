/*
 * Each frame retargets the Master puppet's pose onto the MonoPuppet on this object.
 */
using UnityEngine;
using static Puppet;

public class TargetPuppet : MonoBehaviour
{
    public MonoPuppet Master;
    private MonoPuppet _slave;

    // Use this for initialization
    void Start()
    {
        _slave = gameObject.GetComponent<MonoPuppet>();
        if (_slave == null || Master == null)
        {
            Debug.LogWarning("Puppets are missing.");
            // If either puppet is missing, the component disables itself, so Update never runs
            // without both.
            enabled = false;
            return;
        }
        // The driven puppet is marked as a non-master before retargeting starts.
        _slave._puppet.Master = false;
    }

    // Update is called once per frame
    void Update()
    {
        Puppet.Retarget(ref _slave._puppet, ref Master._puppet);
    }
}
