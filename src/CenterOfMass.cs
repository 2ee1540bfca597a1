/*
 * Finds mass marker transforms under a root by name and reports weighted centers of mass for the
 * whole body or selected parts. Start, or a lazy call from either Position overload, scans every
 * descendant whose name contains "COM" and tags it with a body part from further name substrings.
 * Each marker's world Z scale is its mass, so scaling a marker changes its weight. Position
 * returns the weighted mean in xyz and the summed mass in w. DrawGizmos draws the same data as
 * spheres sized by volume.
 */
using System.Collections.Generic;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

[System.Serializable]
public class CenterOfMass
{
    public enum Part
    {
        /// <summary>
        /// All and Average are both 0, and Position treats that value as no filter.
        /// </summary>
        All = 0,
        Trunk,
        Head,
        LeftArm,
        RightArm,
        LeftLeg,
        RightLeg,
        Average = All
    }

    [System.Serializable]
    public struct COM
    {
        public Transform transform;
        public Part part;
    }

    public Transform root;
    public List<COM> Masses;

    /// <summary>
    /// Used only to scale gizmo sphere sizes: each mass times this value is taken as a volume.
    /// </summary>
    public float TotalVolume = 70f;

    [ContextMenu("FindCOM")]
    public void Start()
    {
        if (root == null)
        {
            Debug.LogWarning("Root not set in CenterOfMass");
            return;
        }
        // Masses is rebuilt from scratch on each call, so calling Start again drops entries added
        // earlier.
        Transform[] trans = this.root.GetComponentsInChildrenPerformance<Transform>();
        Masses = new List<COM>();

        for (int i = 0; i < trans.Length; i++)
        {
            string name = trans[i].name;
            if (!name.Contains("COM")) continue;

            // A marker matching no limb substring, or a limb without Left or Right in its name,
            // stays Trunk; "Head" is checked first, so a name containing both Head and Arm counts
            // as Head.
            Part p = Part.Trunk;

            if (name.Contains("Head")) p = Part.Head;
            else if (name.Contains("Arm") || name.Contains("Hand"))
            {
                if (name.Contains("Left")) p = Part.LeftArm;
                else if (name.Contains("Right")) p = Part.RightArm;
            }
            else if (name.Contains("Thigh") || name.Contains("Shin") || name.Contains("Foot") || name.Contains("Foot"))
            {
                if (name.Contains("Left")) p = Part.LeftLeg;
                else if (name.Contains("Right")) p = Part.RightLeg;
            }

            Masses.Add(new COM { transform = trans[i], part = p });
        }
    }

    void CheckMasses()
    {
        // Triggers the name scan on first use, and again whenever the scan found no markers.
        if (Masses == null || Masses.Count == 0) Start();
    }

    float RadiusOfVolume(float v)
    {
        // Computes the cube root of v divided by 0.75 times pi; for v of 70 that is about 3.10.
        return Mathf.Pow(v / ((3f / 4f) * Mathf.PI), 1f / 3f);
    }

    public Vector4 Position(Part mask = Part.All)
    {
        CheckMasses();

        Vector3 posSum = Vector3.zero;
        float massSum = 0;

        for (int i = 0; i < Masses.Count; i++)
        {
            // Part.All accepts every marker, and any other value accepts only markers with exactly
            // that part.
            if (mask == Part.All || mask == Masses[i].part)
            {
                Vector3 parPos = Masses[i].transform.position;
                // The marker's world Z scale acts as its mass, including any scale inherited from
                // its parents.
                float parM = Masses[i].transform.lossyScale.z;

                massSum += parM;
                posSum += parPos * parM;
            }
        }

        // A filter that matches no markers, or matches only zero-scale ones, returns the zero
        // vector with zero mass.
        if (massSum == 0) return Vector4.zero;

        posSum /= massSum;

        return new Vector4(posSum.x, posSum.y, posSum.z, massSum);
    }

    public Vector3 TorseAndLegsPosition()
    {
        // Sums trunk, head and both legs, leaving out the arms; the mass in w is lost in the
        // conversion to Vector3.
        return Position(new Part[] { Part.Trunk, Part.Head, Part.LeftLeg, Part.RightLeg });
    }

    public Vector4 Position(Part[] masks)
    {
        CheckMasses();

        Vector3 posSum = Vector3.zero;
        float massSum = 0;

        for (int i = 0; i < Masses.Count; i++)
        {
            if (masks.Contains(Masses[i].part))
            {
                Vector3 parPos = Masses[i].transform.position;
                float parM = Masses[i].transform.lossyScale.z;

                massSum += parM;
                posSum += parPos * parM;
            }
        }

        if (massSum == 0) return Vector4.zero;

        posSum /= massSum;

        return new Vector4(posSum.x, posSum.y, posSum.z, massSum);
    }


    /// <summary>
    /// Each marker gets a cyan sphere. The overall center gets a magenta sphere with a line down to
    /// a small square at y 0. Arm and hand markers are split by whether their name contains Left
    /// into green and blue groups, each with a line from its shoulder point.
    /// </summary>
    public void DrawGizmos()
    {
        Gizmos.color = Color.cyan;

        Vector3 CombinedMassPos = Vector3.zero;
        float CombinedMass = 0;

        Vector3 leftArmMass = Vector3.zero;
        float LeftArmWeight = 0;
        Vector3 leftshoulder = Vector3.zero;

        Vector3 buttmid = Vector3.zero;
        float bw = 0;
        Vector3 rightshoulder = Vector3.zero;

        float gravitypart = TotalVolume;

        for (int i = 0; i < Masses.Count; i++)
        {
            Vector3 parPos = Masses[i].transform.position;
            float parM = Masses[i].transform.lossyScale.z;
            float r = RadiusOfVolume(parM * gravitypart);
            Gizmos.DrawWireSphere(parPos, r);
            CombinedMass += parM;
            CombinedMassPos += parPos * parM;

            string partname = Masses[i].transform.name;
            if (partname.Contains("Arm") || partname.Contains("Hand"))
            {
                bool left = partname.Contains("Left");

                if (left)
                {
                    LeftArmWeight += parM;
                    leftArmMass += parPos * parM;
                }
                else
                {
                    bw += parM;
                    buttmid += parPos * parM;
                }

                // The shoulder point is the marker's parent position when the grandparent's name
                // contains "Shoulder"; otherwise that side's line starts at the origin.
                if (Masses[i].transform.parent.parent.name.Contains("Shoulder"))
                {
                    if (left)
                        leftshoulder = Masses[i].transform.parent.position;
                    else
                        rightshoulder = Masses[i].transform.parent.position;
                }

            }
        }

        CombinedMassPos /= CombinedMass;
        leftArmMass /= LeftArmWeight;
        buttmid /= bw;

        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(CombinedMassPos, RadiusOfVolume(CombinedMass * gravitypart));

        var gizmoGravPos = CombinedMassPos;
        gizmoGravPos.y = 0;
        Gizmos.DrawWireCube(gizmoGravPos, new Vector3(0.0618f, 0, 0.0618f));
        Gizmos.DrawLine(CombinedMassPos, gizmoGravPos);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(leftshoulder, leftArmMass);
        Gizmos.DrawWireSphere(leftArmMass, RadiusOfVolume(LeftArmWeight * gravitypart));

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(rightshoulder, buttmid);
        Gizmos.DrawWireSphere(buttmid, RadiusOfVolume(bw * gravitypart));
    }
}
