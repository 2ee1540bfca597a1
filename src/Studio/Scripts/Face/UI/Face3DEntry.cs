/*
 * Places the 3D marker for one face each frame and records where it ended up. When the face has a
 * connectionId and its parent Bin holds a studio actor or a gloves dummy body, the marker snaps to
 * that body's head bone. Otherwise it sits in a row of unpaired slots. UpdatePosition runs from
 * LateUpdatePerformance and writes the final position to Value.SelectablePosition. The entry hands
 * out its face as its property, its selectable and its face.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.References;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Variables;
using UnityEngine;

namespace Studio.Scripts.Face.UI {
    using Bin = global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
public class Face3DEntry : DataViewEntry<Definitions.Face.Face>, IHaveSerializedProperty, IHaveSelectable, IFaceProvider {
    [SerializeField] private Vector3Reference unpairedPosition;
    [SerializeField] private Vector3Reference unpairedPositionOffset;

    [SerializeField] private DataSourceActors _liveActors;

    [SerializeField] private DataSourceActors _playbackActors;
    private Vector3 headOriginalScale;

    private Renderer _renderer;

    protected override void OnEntryStart() {
        _renderer = this.GetComponentInChildrenPerformance<SkinnedMeshRenderer>();
    }

    protected override void LateUpdatePerformance() {
        UpdatePosition();
    }

    public void UpdatePosition() {
        if (!string.IsNullOrEmpty(Value.connectionId) & (GetActor() != null || GetDummyBody() != null)) {
            Transform headBone = null;
            
            // For Studio actor
            if (GetActor() is { } actor) {
                headBone = actor.Bone(HumanBodyBones.Head);
            } else {
                headBone = GetDummyBody()?.boneHierarchy?.GetTransform(HumanBodyBones.Head.ToString());
            }

            // With no head bone the method returns early, so SelectablePosition keeps its last
            // value.
            if (headBone == null)
                return;

            _transform.position = headBone.position;
            _transform.rotation = headBone.rotation;
            // After copying the head's rotation, the marker is turned half a turn about its own
            // forward axis.
            _transform.Rotate(Vector3.forward, 180, Space.Self);
        }
        else {
            // Unpaired faces are spaced by Index: with an offset of (0.3, 0, 0), the entry at
            // Index 2 sits 0.6 along x from unpairedPosition.
            _transform.localPosition = unpairedPosition + unpairedPositionOffset.Value * Index;

            // Ctrl+G, ignored while KeyState.KeyEdit is set, moves the main camera 0.5 units along
            // the marker's forward and aims it at the marker. It then lifts the camera 0.05
            // without aiming it again.
            if (!KeyState.KeyEdit && UnityEngine.Input.GetKeyDown(KeyCode.G) && UnityEngine.Input.GetKey(KeyCode.LeftControl)) {
                Camera.main.transform.position = _transform.position + _transform.forward * 0.5f;
                Camera.main.transform.LookAt(_transform);
                Camera.main.transform.position += Vector3.up * 0.05f;
            }
        }


        Value.SelectablePosition = _transform.position;
    }

    private SmartsuitStudioActor GetActor() {
        var bin = (Bin)Value.Parent;

        return bin?.BinSuit?.Actor;
    }

    private SmartGlovesDummyBody GetDummyBody() {
        var bin = (Bin)Value.Parent;

        if (bin == null)
            return null;

        return bin.SmartGlovesBody;
    }

    public object Property => Value;

    public void SaveProperty() { }

    public ISelectable Selectable => Value;

    public void AssignToSmartsuit(GameObject hitObject) { }

    public Definitions.Face.Face Face => Value;
}
}
