/*
 * Moves glove bone data onto a Unity skeleton. CopyTransform snapshots a transform hierarchy into
 * a BoneStruct tree, and ApplyLocal writes a tree's local rotations onto transforms matched by
 * name. ApplyGloveToSkeleton drives the hand from the first child of BoneBase. ForwardCalibration
 * re-aims rotationalignments so that the flattened hand forward matches an X axis chosen by side.
 */
using UnityEngine;
using NorreNix;
using System;
using System.Collections.Generic;

using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.SmartGloves.Shared
{
    public class SmartgloveHelper
    {
        public static void ApplyGloveToSkeleton(global::Jalvorix.Smartsuit.Studio.SmartGloves glove, Transform hand, Transform lowerArm, bool useGloveArmRotation = false)
        {
            if (glove.BoneBase == null)
                return;

            // This is read before applying, and the glove's local arm rotation is then assigned as
            // the lower arm's world rotation.
            var armrotation = glove.BoneBase.localRotation;
            ApplyLocal(hand, glove.BoneBase.children[0]);

            if (useGloveArmRotation)
                if (lowerArm != null)
                    lowerArm.rotation = armrotation;
        }

        public static void ForwardCalibration(global::Jalvorix.Smartsuit.Studio.SmartGloves glove)
        {
            // Forward is flattened onto the horizontal plane, and the target is -X for a right
            // glove and +X otherwise. The resulting turn is premultiplied into every alignment.
            var forward = glove.BoneBase.children[0].Rotation * Vector3.forward;

            forward.y = 0;
            forward.Normalize();
            var forward_ref = new Vector3(glove.Right ? -1 : 1, 0, 0);
            var dir = Quaternion.FromToRotation(forward, forward_ref);
            Debug.DrawRay(glove.BoneBase.children[0].Position, forward, Color.red, 1);
            Debug.DrawRay(glove.BoneBase.children[0].Position, forward_ref, Color.green, 0.6f);

            for (int i = 0; i < glove.rotationalignments.Length; i++)
                glove.rotationalignments[i] = dir * glove.rotationalignments[i];
        }

        public static void DoCollisions (global::Jalvorix.Smartsuit.Studio.SmartGloves glove, Transform hand)
        {
            // With default options, SendMessage logs an error if no component on hand has
            // DoCollisions.
            if (glove.UseCollisions)
                hand.SendMessage("DoCollisions");
        }

        /// <summary>
        /// Sets rotation only, recursing into each child whose name matches a bone child. Unmatched
        /// children keep their rotation, and when several bone children share a name, each is
        /// applied in turn and the last one wins.
        /// </summary>
        static void ApplyLocal(Transform transform, BoneStruct bone)
        {
            transform.localRotation = bone.localRotation;

            for (int pos = 0; pos < transform.childCount; pos++)
            {
                Transform child = transform.GetChild(pos);

                for (int i = 0; i < bone.children.Length; i++)
                {
                    var current = bone.children[i];
                    if (child.name != current.name)
                        continue;

                    ApplyLocal(child, current);
                }
            }
        }

        public static BoneStruct CopyTransform(Transform transform, BoneStruct parent = null)
        {
            BoneStruct node = new BoneStruct(); // create a new tree node

            node.name = transform.name;
            node.localPosition = transform.localPosition;
            node.localRotation = transform.localRotation;
            node.zeroRotation = transform.localRotation;
            node.sensorRotation = Quaternion.identity;
            node.parent = parent;

            // a temp list for our node's children
            List<BoneStruct> children = new List<BoneStruct> ();

            // foreach child of our transform (remember, recursion!) (in the editor, this will
            // be in order)
            for (int i = 0; i < transform.childCount; i++)
            {
                // this is the meat of the copying algorithm
                // for every child on the transform, recursively call this function and add
                // it to the child list
                Transform child = transform.GetChild(i);
                // A sensor child is not copied as a bone; its local pose is stored on this node
                // instead. If there are several, the last one wins, and if there are none,
                // sensorRotation stays identity.
                if (child.name.Contains("EMF_0x"))
                {
                    node.sensorPosition = child.localPosition;
                    node.sensorRotation = child.localRotation;
                    continue;
                }

                // remove setup
                if (child.name == "Setup")
                    continue;

                
                children.Add(CopyTransform(child, node));

            }

            // convert the list to an array
            node.children = children.ToArray ();

            return node; // return our new node for our parent's array!
        }
    }
}
