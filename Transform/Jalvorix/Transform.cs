/*
 * Implements a node hierarchy in plain C# where each node holds local position, rotation and
 * scale, and world position, rotation and lossy scale are built by walking the chain from the root
 * down to the node. Setting a local value or reparenting raises dirty flags on the node and on
 * every descendant. The world getters recompute only while their flag is set and otherwise return
 * a cached value. The root-to-node path is cached as well and rebuilt after a hierarchy change.
 * Point, vector and direction conversions and LookAt all read these cached world values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Jalvorix.MatrixExtensions;

namespace Jalvorix {
public class Transform
{
    public string Name { get; set; } = null;

    public UnityEngine.Quaternion localRotation
    {
        get => _localRotation;
        set
        {
            _localRotation = value;
            ChangeRotation();
        }
    }

    public UnityEngine.Vector3 localPosition
    {
        get => _localPosition;
        set
        {
            _localPosition = value;
            ChangePosition();
        }
    }

    public UnityEngine.Vector3 localScale
    {
        get => _localScale;
        set
        {
            _localScale = value;
            ChangeScale();
        }
    }

    /// <summary>
    /// Assigning parent directly updates neither children list and marks nothing dirty; SetParent
    /// does both.
    /// </summary>
    public Transform parent { get; set; } = null;
    private bool _positionChanged { get; set; }
    private bool _rotationChanged { get; set; }
    private bool _scaleChanged { get; set; }

    public bool hasChanged
    {
        get { return false; }
    }

#region Heirachy Operations

    /// <summary>
    /// Lets a Transform stand as a condition, as LookAt does with target; the class defines no ==
    /// or != operator, so the test is a reference comparison.
    /// </summary>
    public static implicit operator bool(Transform trans)
    {
        return trans != null;
    }
    
    /// <summary>
    /// Yields this node first, then each ancestor; for C under B under A it yields C, B, A.
    /// </summary>
    private IEnumerable<Transform> MeToParentEnumerator()
    {
        Transform parent = this;
        while (parent != null)
        {
            yield return parent;
            parent = parent.parent;
        }
    }

    private List<Transform> _parentToMe = new List<Transform>();
    /// <summary>
    /// Cached path from the root down to this node, so index 0 is the root and the last entry is
    /// this node. It is rebuilt only while _hierarchyChanged is set, and the cached list itself is
    /// returned to callers.
    /// </summary>
    private List<Transform> ParentToMe
    {
        get
        {
            if (_hierarchyChanged)
            {
                _hierarchyChanged = false;
                _parentToMe = MeToParentEnumerator().ToList();
                _parentToMe.Reverse();                
            }
            return _parentToMe;
        }
    }

    private List<Transform> children = new List<Transform>();
    
    /// <summary>
    /// Moves this node from the old parent's children list to the new one; a null newParent throws
    /// at Add. ChangeHierarchy then makes this subtree rebuild its cached paths and world values.
    /// </summary>
    public void SetParent(Transform newParent)
    {
        if (parent != null)
        {
            parent.children.Remove(this);
        }
        newParent.children.Add(this);
        parent = newParent;
        ChangeHierarchy();
    }

    /// <summary>
    /// True only when trans is the direct parent: a grandparent gives false, and null gives true
    /// for a root node.
    /// </summary>
    public bool IsChildOf(Transform trans)
    {
        return parent == trans;
    }

    public Transform GetChild(int index)
    {
        return children[index];
    }

    /// <summary>
    /// Position flags rise too, because descendants' world positions are rotated by this node's
    /// rotation.
    /// </summary>
    private void ChangeRotation()
    {
        _rotationChanged = true;
        _positionChanged = true;
        foreach (Transform trans in GetAllChildren())
        {
            trans._rotationChanged = true;
            trans._positionChanged = true;
        }
    }
    
    /// <summary>
    /// Rotation and scale never depend on position, so only position flags are raised.
    /// </summary>
    private void ChangePosition()
    {
        _positionChanged = true;
        foreach (Transform trans in GetAllChildren())
        {
            trans._positionChanged = true;
        }
    }

    /// <summary>
    /// Descendants' world positions are multiplied by the accumulated scale, so their position
    /// flags are raised too.
    /// </summary>
    private void ChangeScale()
    {
        _scaleChanged = true;
        _positionChanged = true;
        foreach (Transform trans in GetAllChildren())
        {
            trans._scaleChanged = true;
            trans._positionChanged = true;
        }
    }

    /// <summary>
    /// Sets every flag, including _hierarchyChanged, because each descendant's root path contains
    /// the moved node.
    /// </summary>
    private void ChangeHierarchy()
    {
        _rotationChanged = true;
        _positionChanged = true;
        _scaleChanged = true;
        _hierarchyChanged = true;
        foreach (Transform trans in GetAllChildren())
        {
            trans._rotationChanged = true;
            trans._positionChanged = true;
            trans._scaleChanged = true;
            trans._hierarchyChanged = true;
        }
    }

    private IEnumerable<Transform> MeToParentEnum()
    {
        Transform current = this;
        while (current != null)
        {
            yield return current;
            current = current.parent;
        }
    }

    /// <summary>
    /// Depth-first pre-order: children B (which holds D) and C give B, D, C.
    /// </summary>
    private IEnumerable<Transform> GetAllChildren()
    {
        for (int i = 0; i < childCount; i++)
        {
            yield return GetChild(i);
            foreach (Transform child in GetChild(i).GetAllChildren())
            {
                yield return child;
            }
        }
    }
    #endregion

    /// <summary>
    /// Scales, then rotates, then translates: with lossyScale (2,2,2), identity rotation and
    /// position (1,0,0), point (1,0,0) maps to (3,0,0).
    /// </summary>
    public UnityEngine.Vector3 TransformPoint(UnityEngine.Vector3 point)
    {
        return position + rotation * UnityEngine.Vector3.Scale(point, lossyScale);
    }

    /// <summary>
    /// Product of the signs of each ancestor's x scale, leaving out this node; Mathf.Sign(0) is 1,
    /// so x scales -2 and 3 give -1.
    /// </summary>
    private float ScaleSigns
    {
        get
        {
            float val = 1;
            ParentToMe.ForEach(x =>
            {
                if (x != this)
                {
                    val *= UnityEngine.Mathf.Sign(x.localScale.x);
                }
            });
            return val;
        }
    }
    
    /// <summary>
    /// Written only while lossyScale recomputes, so direction methods see the value from the last
    /// such read.
    /// </summary>
    private float _scaleSigns { get; set; } = 1;
    /// <summary>
    /// The factor is 1 or -1, so the direction keeps its length.
    /// </summary>
    public UnityEngine.Vector3 TransformDirection(UnityEngine.Vector3 dir)
    {
        return rotation * dir * _scaleSigns;
    }

    public UnityEngine.Vector3 TransformVector(UnityEngine.Vector3 vector)
    {
        return rotation * vector.Mul(lossyScale);
    }

    public UnityEngine.Vector3 InverseTransformDirection(UnityEngine.Vector3 dir)
    {
        return UnityEngine.Quaternion.Inverse(rotation) * dir * _scaleSigns;
    }

    /// <summary>
    /// Undoes TransformPoint in reverse order, taking (3,0,0) in the example above back to (1,0,0).
    /// </summary>
    public UnityEngine.Vector3 InverseTransformPoint(UnityEngine.Vector3 point)
    {
        return (UnityEngine.Quaternion.Inverse(rotation) * (point - position)).Div(lossyScale);
    }

    public UnityEngine.Vector3 InverseTransformVector(UnityEngine.Vector3 vector)
    {
        return (UnityEngine.Quaternion.Inverse(rotation) * vector).Div(lossyScale);
    }

    public void LookAt(Transform target)
    {
        LookAt(target, UnityEngine.Vector3.up);
    }

    /// <summary>
    /// A null target leaves the rotation unchanged.
    /// </summary>
    public void LookAt(Transform target, UnityEngine.Vector3 worldUp)
    {
        if (target)
        {
            LookAt(target.position, worldUp);
        }
    }

    public void LookAt(UnityEngine.Vector3 worldPosition)
    {
        LookAt(worldPosition, UnityEngine.Vector3.up);
    }

    public void LookAt(UnityEngine.Vector3 worldPosition, UnityEngine.Vector3 worldUp)
    {
        Internal_LookAt(worldPosition, worldUp);
    }

    private void Internal_LookAt(UnityEngine.Vector3 worldPosition, UnityEngine.Vector3 worldUp)
    {
        // World rotation that faces the target. Since rotation equals the parent chain times
        // localRotation, appending diff to localRotation yields exactly newRot.
        var newRot = UnityEngine.Quaternion.LookRotation(worldPosition - position, worldUp);
        var diff = UnityEngine.Quaternion.Inverse(rotation) * newRot;
        localRotation *= diff;
    }
    
    private UnityEngine.Vector3 _position { get; set; } = UnityEngine.Vector3.zero;
    
    public UnityEngine.Vector3 position
    {
        get
        {
            if (_positionChanged)
            {
                _positionChanged = false;
                UnityEngine.Vector3 position = UnityEngine.Vector3.zero;
                UnityEngine.Quaternion accumulativeRotation = UnityEngine.Quaternion.identity;
                UnityEngine.Vector3 accumulativeScale = UnityEngine.Vector3.one;
                // At each node the parent's rotation and scale are folded in, then the node's
                // scaled, rotated local offset is added. Root A with scale (2,2,2) and child B at
                // local (1,0,0) put B at (2,0,0).
                ParentToMe.ForEach(x =>
                {
                    accumulativeRotation = accumulativeRotation * (x.parent?.localRotation ?? UnityEngine.Quaternion.identity);
                    accumulativeScale = accumulativeScale.Mul(x.parent?.localScale ?? UnityEngine.Vector3.one);
                    position += accumulativeRotation * x.localPosition.Mul(accumulativeScale);
                });
                _position = position;
            }

            return _position;
        }
        // Converts the world point into the parent's local space; a root takes the value as is.
        set => localPosition = parent?.InverseTransformPoint(value) ?? value;
    }

    private UnityEngine.Quaternion _rotation { get; set; } = UnityEngine.Quaternion.identity;

    public UnityEngine.Quaternion rotation
    {
        get
        {
            if (_rotationChanged)
            {
                _rotationChanged = false;
                UnityEngine.Quaternion rot = UnityEngine.Quaternion.identity;
                // Root.local times each local rotation down the chain to this node.
                ParentToMe.ForEach(x =>
                {
                    rot = rot * x.localRotation;
                });
                _rotation = rot;
            }
            return _rotation;
        }
        set
        {
            // Chosen so that rotation * difference equals value, as in Internal_LookAt.
            UnityEngine.Quaternion difference = UnityEngine.Quaternion.Inverse(rotation) * value;
            localRotation *= difference;
        }
    }

    private UnityEngine.Vector3 _lossyScale { get; set; } = UnityEngine.Vector3.one;

    public UnityEngine.Vector3 lossyScale
    {
        get
        {
            if (_scaleChanged)
            {
                UnityEngine.Vector3 scale = UnityEngine.Vector3.one;
                _scaleSigns = 1;
                // Component-wise product of every localScale including this node's: A (2,1,1) and
                // B (-1,3,1) give (-2,3,1). Sign tracking skips this node.
                ParentToMe.ForEach(x =>
                {
                    scale = scale.Mul(x.localScale);
                    if (x != this)
                    {
                        _scaleSigns *= UnityEngine.Mathf.Sign(x.localScale.x);
                    }
                });
                _lossyScale = scale;
            }
            return _lossyScale;
        }
    }

    /// <summary>
    /// Unit axes rotated to world space; scale is not applied.
    /// </summary>
    public UnityEngine.Vector3 up { get { return rotation * (UnityEngine.Vector3.up); } }
    public UnityEngine.Vector3 right { get { return rotation * (UnityEngine.Vector3.right); } }
    public UnityEngine.Vector3 forward { get { return rotation * (UnityEngine.Vector3.forward); } }
    /// <summary>
    /// Starts true, so the first ParentToMe read builds the path.
    /// </summary>
    private bool _hierarchyChanged { get; set; } = true;
    public int childCount { get { return children.Count; } }
    /// <summary>
    /// This node itself when it has no parent.
    /// </summary>
    public Transform root { get { return ParentToMe[0]; } }
    
    private UnityEngine.Quaternion _localRotation { get; set; } = UnityEngine.Quaternion.identity;
    private UnityEngine.Vector3 _localPosition { get; set; } = UnityEngine.Vector3.zero;
    private UnityEngine.Vector3 _localScale { get; set; } = UnityEngine.Vector3.one;
}
}
