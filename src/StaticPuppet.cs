/*
 * Copies the master's local bone rotations each frame, then in LateUpdate pulls the hip back
 * towards the position and rotation recorded at init, so the figure poses in place.
 */
using static Puppet;
using UnityEngine;

public class StaticPuppet : MonoPuppet
{
    private Vector3 staticpos = Vector3.one;
    private Quaternion staticrot = Quaternion.identity;
    public float force = 1f;

    public override void init()
    {
        staticpos = getLimp(Limp.Hip).position;
        staticrot = getLimp(Limp.Hip).rotation;
    }

    public override void Update()
    {
        if (useMaster && master != null)
        {
            for (int i = 0; i < _puppet.Bones.Length; i++)
            {
                if (_puppet.Bones[i] && master._puppet.Bones[i])
                {
                    // Only rotations are copied; bones missing on either puppet are skipped.
                    _puppet.Bones[i].localRotation = master._puppet.Bones[i].localRotation;
                }
            }

            _puppet.SnapControl();
        }

        _puppet.Update();
    }

    void LateUpdate()
    {
        // force is the lerp factor per frame: 1 locks the hip to the stored pose, and 0.5 halves
        // the gap each frame.
        getLimp(Limp.Hip).position = Vector3.Lerp(getLimp(Limp.Hip).position, staticpos, force);
        getLimp(Limp.Hip).rotation = Quaternion.Lerp(getLimp(Limp.Hip).rotation, staticrot, force);
    }
}
