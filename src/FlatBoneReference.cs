/*
 * Serializable bone record that pairs a Transform with a local pivot and axis settings; its
 * getters read the transform's world pose and fall back to fixed values when no transform is
 * assigned.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FlatBoneReference
{
    public Transform transform;

    public Vector3 Position
    {
        get
        {
            // The pivot is in the transform's local space, so it follows the transform's position,
            // rotation and scale.
            if (transform)
                return transform.TransformPoint(m_pivot);
            return Vector3.zero;
        }
    }

    public Quaternion offsetRotation
    {
        get
        {
            return Quaternion.Inverse(transform.rotation) * Rotation;
        }
    }
    public Quaternion inverseRotation
    {
        get
        {
            return Quaternion.Inverse(Rotation);
        }
    }

    public Quaternion Rotation
    {
        get
        {
            if (transform)
                return transform.rotation;
            // Logs an error instead of throwing, so callers still receive an identity rotation.
            Debug.LogError("missing transform");
            return Quaternion.identity;
        }
    }

    public Vector3 Roll
    {
        get
        {
            if (transform)
                return transform.forward;
            return Vector3.up;
        }
    }

    public float m_Turn;

    public Vector3 m_LengthAxis = Vector3.forward;
    public Vector3 m_RollAxis = Vector3.up;
    public Vector3 m_pivot = Vector3.zero;
}
