/*
 * Turns the studio's visible live and playback data into a LiveFrame_v4 for streaming.
 * LiveFramev4FromStudioData is the public entry: it gathers the bins that parent live or playback
 * actors, faces and gloves, gathers props, picks the scene timestamp, then maps each bin to an
 * actor frame and each prop to a prop frame. A state of 2 is the only one treated as visible,
 * checked both on the global live and playback overrides and on each bin or prop. Body joints
 * carry world poses from Unity transforms, face data is copied weight by weight, and colors become
 * 0–255 integer triples.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Debug = UnityEngine.Debug;

namespace Studio.Scripts.Live.Serializers
{
    using Bin = global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
    using SmartGloves = global::Jalvorix.Smartsuit.Studio.SmartGloves;
    using Prop = global::Jalvorix.Smartsuit.Studio.Prop;
    /// <summary>
    /// Every member is static and each call builds its lists and frames fresh from the
    /// StudioInputData passed in, so nothing carries over between frames.
    /// </summary>
    public static class UnityFrameHelper
    {
        
        
        /// <summary>
        /// Every visibility test in this class calls this, so the bin, prop, timestamp and playback
        /// checks all follow the same single accepted value.
        /// </summary>
        private static bool IsStateVisible(int state)
        {
            return state == 2;
        }
        
        /// <summary>
        /// When the live global override is not visible the list is empty, even if individual live
        /// bins are visible; otherwise the parents of all live actors, faces and gloves are
        /// filtered by GetBins.
        /// </summary>
        private static List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> GetLiveBins(StudioInputData inputData)
        {
            var elements = new List<IHierarchyElement>();
            //Live
            if (IsStateVisible(inputData.LiveVisibilityGlobalOverride.Value))
            {
                elements.AddRange(inputData.LiveActors.Data);
                elements.AddRange(inputData.LiveFaces.Data);
                elements.AddRange(inputData.LiveGloves.Data);
            }
            
            return GetBins(elements);
        }
        /// <summary>
        /// Mirrors GetLiveBins for playback data; its count alone also decides the scene timestamp
        /// in LiveFramev4FromStudioData, which calls it a second time.
        /// </summary>
        private static List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> GetPlaybackBins(StudioInputData inputData)
        {
            var elements = new List<IHierarchyElement>();
            
            //Playback
            if (IsStateVisible(inputData.PlaybackVisibilityGlobalOverride.Value))
            {
                elements.AddRange(inputData.PlaybackActors.Data);
                elements.AddRange(inputData.PlaybackFaces.Data);
                elements.AddRange(inputData.PlaybackGloves.Data);
            }
            return GetBins(elements);
        }

        /// <summary>
        /// Bins keep their order of first appearance, and elements whose parent is not a Bin are
        /// skipped. The Contains check keeps a shared bin once: an actor, a face and gloves under
        /// the same visible bin B give just [B]. Contains scans the list, so the cost grows with
        /// elements times bins.
        /// </summary>
        private static List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> GetBins(List<IHierarchyElement> hierarchyElements)
        {
            var binList = new List<Bin>();
			
            //Check each hierarchyElement
            //If it has a parent and the parent is a bin and if its state is active in either live or playback, 
            //add it to the list of bins
            for (int i = 0; i < hierarchyElements.Count; i++)
            {
                Bin bin = hierarchyElements[i].Parent as Bin;
                if (bin != null && !binList.Contains(bin) && IsStateVisible(bin.VisibilityState))
                {
                    binList.Add(bin);    
                }
            }

            return binList;
        }

        /// <summary>
        /// Playback bins come first, then live ones, and this fixes the order of the actors array;
        /// the two lists are joined without the Contains check used inside GetBins.
        /// </summary>
        private static List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> GetAllActiveBins(StudioInputData inputData)
        {
            List<Bin> bins = GetPlaybackBins(inputData);
            bins.AddRange(GetLiveBins(inputData));
            return bins;
        }
        
        /// <summary>
        /// Each source list is read only when its global override is visible, and then each prop
        /// must itself be visible; live props precede playback props, and no duplicate check is
        /// made.
        /// </summary>
        private static List<Prop> GetAllActiveProps(StudioInputData inputData)
        {
            List<Prop> props = new List<Prop>();
            if(IsStateVisible(inputData.LiveVisibilityGlobalOverride.Value))
                props.AddRange(inputData.LiveProps.Data);
            if(IsStateVisible(inputData.PlaybackVisibilityGlobalOverride.Value))
                props.AddRange(inputData.PlaybackProps.Data);
            
            List<Prop> propsToAdd = new List<Prop>();
            foreach (Prop prop in props)
            {
                if (IsStateVisible(prop.VisibilityState))
                {
                    propsToAdd.Add(prop);
                }
            }

            return propsToAdd;
        }
        
        /// <summary>
        /// Decides from the first playback actor alone: true only when the playback override is
        /// visible, at least one playback actor exists, and that actor's parent is a visible Bin;
        /// later actors and their bins are not examined.
        /// </summary>
        private static bool IsForwardPlaybackData(StudioInputData input)
        {
            bool forwardPlaybackData = false;
            if (IsStateVisible(input.PlaybackVisibilityGlobalOverride.Value) && input.PlaybackActors.Count > 0)
            {
                if (input.PlaybackActors.Data[0].Parent is Bin bin && IsStateVisible(bin.VisibilityState))
                {
                    forwardPlaybackData = true;
                }
            }

            return forwardPlaybackData;
        }
        
        /// <summary>
        /// Each call returns a new frame; the actors and props arrays are always allocated, with
        /// length zero when nothing is visible, so they are never null.
        /// </summary>
        public static LiveFrame_v4 LiveFramev4FromStudioData(StudioInputData input)
        {
            LiveFrame_v4 frame = new LiveFrame_v4();
            // These header values are constants and do not depend on the input or on the real
            // capture rate.
            frame.version = 3f;
            frame.fps = 30f;
            List<Bin> bins = GetAllActiveBins(input);
            
            //Scene time takes the playback timestamp over the live.
            //If we're forwarding playback data, then it should be in there also, Technically we could mix playback an live 
            //in the same frame, but that could cause strange blending and smoothing issues in some applications like unreals.
            //So scene time is determined based on which bins we have to send.
            frame.scene = new SceneFrame();
            // Any visible playback bin selects PlaybackTime: one playback bin plus two live bins
            // still gives PlaybackTime, while zero playback bins gives LiveTime.
            frame.scene.timestamp = GetPlaybackBins(input).Count > 0? input.PlaybackTime : input.LiveTime;

            
            frame.scene.actors = new ActorFrame[bins.Count];
            // Index i of actors matches index i of bins, so playback actors precede live ones.
            for (int i = 0; i < bins.Count; i++)
            {
                Bin bin = bins[i];
                frame.scene.actors[i] = CreateActorFrame(bin);
            }

            List<Prop> props = GetAllActiveProps(input);
            frame.scene.props = new PropFrame[props.Count];
            // Props keep the order from GetAllActiveProps: visible live props first, then visible
            // playback props.
            for (int i = 0; i < props.Count; ++i)
            {
                Prop prop = props[i];
                frame.scene.props[i] = CreatePropFrame(prop);
            }
            
            return frame;
        }

        /// <summary>
        /// Fills name, color, flags and dimensions from the bin, then the optional body and face
        /// parts; Model and Model.body are read unconditionally, so every bin passed here needs
        /// them set.
        /// </summary>
        private static ActorFrame CreateActorFrame(global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin bin)
        {
            ActorFrame actorFrame = new ActorFrame
            {
                name = bin.ElementName,
                color = ToByteInts(bin.ElementColor),
                meta = new ActorFrame.Meta
                {
                    hasBody = bin.BinSuit != null,
                    hasFace = bin.BinFace != null
                },
                dimensions = new ActorFrame.Dimensions
                {
                    totalHeight = bin.Model.body.TotalHeight,
                    hipHeight = bin.Model.body.HipHeight
                }
            };
            // hasGloves is true when any gloves object exists; each object then marks left if its
            // Left is set, otherwise right if its Right is set, so one object marks at most one
            // side.
            List<SmartGloves> smartGloves = bin.GetSmartGloves();
            actorFrame.meta.hasGloves = smartGloves.Count > 0;
            foreach (SmartGloves gloves in smartGloves)
            {
                if (gloves.Left) actorFrame.meta.hasLeftGlove = true;
                else if (gloves.Right) actorFrame.meta.hasRightGlove = true;
            }

            // A suit takes priority over the gloves' body as the skeleton source; with neither,
            // body keeps its default. hasBody reflects only the suit, so a body built from
            // SmartGlovesBody still has hasBody false.
            if (bin.BinSuit != null)
            {
                actorFrame.body = CreateBodyFrame(bin.BinSuit);
            }
            else if(bin.SmartGlovesBody != null)
            {
                actorFrame.body = CreateBodyFrame(bin.SmartGlovesBody);
            }
            
            // Face weights are copied from BinFace.rawInput; without a face, face keeps its
            // default and hasFace is false.
            if (bin.BinFace != null)
            {
                actorFrame.face = CreateFaceFrame(bin.BinFace.rawInput);
            }
            return actorFrame;
        }

        /// <summary>
        /// Each HumanBodyBones entry maps to a named joint, with Intermediate stored as Medial,
        /// UpperLeg as UpLeg and LowerLeg as Leg. Toe ends and fingertips have no humanoid bone, so
        /// they are read as child 0 of the toe or distal bone. Each such bone needs at least one
        /// child, since GetChild throws when the index is out of range, and every requested bone
        /// must resolve to a Transform.
        /// </summary>
        private static BodyFrame CreateBodyFrame(IHaveBones actor)
        {
            return new BodyFrame
            {
                hip = ToActorJointFrame(actor.Bone(HumanBodyBones.Hips)),
                spine = ToActorJointFrame(actor.Bone(HumanBodyBones.Spine)),
                chest = ToActorJointFrame(actor.Bone(HumanBodyBones.Chest)),
                neck = ToActorJointFrame(actor.Bone(HumanBodyBones.Neck)),
                head = ToActorJointFrame(actor.Bone(HumanBodyBones.Head)),

                leftShoulder = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftShoulder)),
                leftUpperArm = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftUpperArm)),
                leftLowerArm = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLowerArm)),
                leftHand = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftHand)),
                
                rightShoulder = ToActorJointFrame(actor.Bone(HumanBodyBones.RightShoulder)),
                rightUpperArm = ToActorJointFrame(actor.Bone(HumanBodyBones.RightUpperArm)),
                rightLowerArm = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLowerArm)),
                rightHand = ToActorJointFrame(actor.Bone(HumanBodyBones.RightHand)),
                
                leftUpLeg = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftUpperLeg)),
                leftLeg = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLowerLeg)),
                leftFoot = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftFoot)),
                leftToe = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftToes)),
                leftToeEnd = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftToes).GetChild(0)),
                
                rightUpLeg = ToActorJointFrame(actor.Bone(HumanBodyBones.RightUpperLeg)),
                rightLeg = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLowerLeg)),
                rightFoot = ToActorJointFrame(actor.Bone(HumanBodyBones.RightFoot)),
                rightToe = ToActorJointFrame(actor.Bone(HumanBodyBones.RightToes)),
                rightToeEnd = ToActorJointFrame(actor.Bone(HumanBodyBones.RightToes).GetChild(0)),
                
                leftThumbProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftThumbProximal)),
                leftThumbMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftThumbIntermediate)),
                leftThumbDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftThumbDistal)),
                leftThumbTip = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftThumbDistal).GetChild(0)),
                leftIndexProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftIndexProximal)),
                leftIndexMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftIndexIntermediate)),
                leftIndexDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftIndexDistal)),
                leftIndexTip = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftIndexDistal).GetChild(0)),
                leftMiddleProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftMiddleProximal)),
                leftMiddleMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftMiddleIntermediate)),
                leftMiddleDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftMiddleDistal)),
                leftMiddleTip = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftMiddleDistal).GetChild(0)),
                leftRingProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftRingProximal)),
                leftRingMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftRingIntermediate)),
                leftRingDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftRingDistal)),
                leftRingTip = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftRingDistal).GetChild(0)),
                leftLittleProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLittleProximal)),
                leftLittleMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLittleIntermediate)),
                leftLittleDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLittleDistal)),
                leftLittleTip = ToActorJointFrame(actor.Bone(HumanBodyBones.LeftLittleDistal).GetChild(0)),
                
                rightThumbProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightThumbProximal)),
                rightThumbMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.RightThumbIntermediate)),
                rightThumbDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightThumbDistal)),
                rightThumbTip = ToActorJointFrame(actor.Bone(HumanBodyBones.RightThumbDistal).GetChild(0)),
                rightIndexProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightIndexProximal)),
                rightIndexMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.RightIndexIntermediate)),
                rightIndexDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightIndexDistal)),
                rightIndexTip = ToActorJointFrame(actor.Bone(HumanBodyBones.RightIndexDistal).GetChild(0)),
                rightMiddleProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightMiddleProximal)),
                rightMiddleMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.RightMiddleIntermediate)),
                rightMiddleDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightMiddleDistal)),
                rightMiddleTip = ToActorJointFrame(actor.Bone(HumanBodyBones.RightMiddleDistal).GetChild(0)),
                rightRingProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightRingProximal)),
                rightRingMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.RightRingIntermediate)),
                rightRingDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightRingDistal)),
                rightRingTip = ToActorJointFrame(actor.Bone(HumanBodyBones.RightRingDistal).GetChild(0)),
                rightLittleProximal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLittleProximal)),
                rightLittleMedial = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLittleIntermediate)),
                rightLittleDistal = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLittleDistal)),
                rightLittleTip = ToActorJointFrame(actor.Bone(HumanBodyBones.RightLittleDistal).GetChild(0))
            };
        }
        
        /// <summary>
        /// Copies faceId and each blendshape weight unchanged by matching name, with no scaling or
        /// clamping; a new blendshape needs a field on both FaceInput and FaceFrame plus a line
        /// here.
        /// </summary>
        private static FaceFrame CreateFaceFrame(FaceInput faceInput)
        {
            return new FaceFrame
            {
                faceId = faceInput.faceId,
                
                browDownLeft = faceInput.browDownLeft,
                browDownRight = faceInput.browDownRight,
                browInnerUp = faceInput.browInnerUp,
                browOuterUpLeft = faceInput.browOuterUpLeft,
                browOuterUpRight = faceInput.browOuterUpRight,
                cheekPuff = faceInput.cheekPuff,
                cheekSquintLeft = faceInput.cheekSquintLeft,
                cheekSquintRight = faceInput.cheekSquintRight,
                eyeBlinkLeft = faceInput.eyeBlinkLeft,
                eyeBlinkRight = faceInput.eyeBlinkRight,
                eyeLookDownLeft = faceInput.eyeLookDownLeft,
                eyeLookDownRight = faceInput.eyeLookDownRight,
                eyeLookInLeft = faceInput.eyeLookInLeft,
                eyeLookInRight = faceInput.eyeLookInRight,
                eyeLookOutLeft = faceInput.eyeLookOutLeft,
                eyeLookOutRight = faceInput.eyeLookOutRight,
                eyeLookUpLeft = faceInput.eyeLookUpLeft,
                eyeLookUpRight = faceInput.eyeLookUpRight,
                eyeSquintLeft = faceInput.eyeSquintLeft,
                eyeSquintRight = faceInput.eyeSquintRight,
                eyeWideLeft = faceInput.eyeWideLeft,
                eyeWideRight = faceInput.eyeWideRight,
                jawForward = faceInput.jawForward,
                jawLeft = faceInput.jawLeft,
                jawOpen = faceInput.jawOpen,
                jawRight = faceInput.jawRight,
                mouthClose = faceInput.mouthClose,
                mouthDimpleLeft = faceInput.mouthDimpleLeft,
                mouthDimpleRight = faceInput.mouthDimpleRight,
                mouthFrownLeft = faceInput.mouthFrownLeft,
                mouthFrownRight = faceInput.mouthFrownRight,
                mouthFunnel = faceInput.mouthFunnel,
                mouthLeft = faceInput.mouthLeft,
                mouthLowerDownLeft = faceInput.mouthLowerDownLeft,
                mouthLowerDownRight = faceInput.mouthLowerDownRight,
                mouthPressLeft = faceInput.mouthPressLeft,
                mouthPressRight = faceInput.mouthPressRight,
                mouthPucker = faceInput.mouthPucker,
                mouthRight = faceInput.mouthRight,
                mouthRollLower = faceInput.mouthRollLower,
                mouthRollUpper = faceInput.mouthRollUpper,
                mouthShrugLower = faceInput.mouthShrugLower,
                mouthShrugUpper = faceInput.mouthShrugUpper,
                mouthSmileLeft = faceInput.mouthSmileLeft,
                mouthSmileRight = faceInput.mouthSmileRight,
                mouthStretchLeft = faceInput.mouthStretchLeft,
                mouthStretchRight = faceInput.mouthStretchRight,
                mouthUpperUpLeft = faceInput.mouthUpperUpLeft,
                mouthUpperUpRight = faceInput.mouthUpperUpRight,
                noseSneerLeft = faceInput.noseSneerLeft,
                noseSneerRight = faceInput.noseSneerRight,
                tongueOut = faceInput.tongueOut
            };
        }

        /// <summary>
        /// Position and rotation come straight from the prop's own fields; type is the integer
        /// value of the propType enum, so reordering that enum changes the numbers receivers see.
        /// </summary>
        private static PropFrame CreatePropFrame(Prop prop)
        {
            return new PropFrame
            {
                name = prop.ElementName,
                color = ToByteInts(prop.ElementColor),
                position = ToVector3Frame(prop.position),
                rotation = ToVector4Frame(prop.rotation),
                type = (int)prop.profile.propType
            };
        }

        /// <summary>
        /// World position and rotation are stored, not the local ones.
        /// </summary>
        private static ActorJointFrame ToActorJointFrame(this Transform transform)
        {
            // Every joint in CreateBodyFrame passes through here, so all joints share one
            // coordinate space regardless of how deep they sit in the hierarchy.
            return new ActorJointFrame
            {
                position = ToVector3Frame(transform.position),
                rotation = ToVector4Frame(transform.rotation)
            };
        }

        /// <summary>
        /// Copies the components one to one into the serializable Vector3Frame struct; no axis
        /// conversion is applied.
        /// </summary>
        private static Vector3Frame ToVector3Frame(this Vector3 vector)
        {
            return new Vector3Frame
            {
                x = vector.x,
                y = vector.y,
                z = vector.z
            };
        }

        /// <summary>
        /// Copies the quaternion in x, y, z, w order without normalizing it, so receivers must read
        /// w last.
        /// </summary>
        private static Vector4Frame ToVector4Frame(this Quaternion vector)
        {
            return new Vector4Frame
            {
                x = vector.x,
                y = vector.y,
                z = vector.z,
                w = vector.w
            };
        }

        /// <summary>
        /// Scales each RGB channel by 255 and rounds to nearest, dropping alpha. Mathf.RoundToInt
        /// sends halves to the even integer: r = 0.5 gives 127.5, which becomes 128. Values are not
        /// clamped, so r = 1.2 gives 306.
        /// </summary>
        private static int[] ToByteInts(this Color color)
        {
            return new[]
            {
                Mathf.RoundToInt(color.r * 255),
                Mathf.RoundToInt(color.g * 255),
                Mathf.RoundToInt(color.b * 255),
            };
        }
        
        /// <summary>
        /// Wraps the message in a Unity rich-text color tag that ends in a newline. The byte cast
        /// truncates, so r = 0.5 gives 127.5, then 127, written as 7F, one less than ToByteInts
        /// gives for the same color.
        /// </summary>
        private static string GetColorFullColorLog(string message, Color color)
        {
            return $"<color=#{(Byte)(color.r * 255):X2}{(Byte)(color.g * 255):X2}{(Byte)(color.b * 255):X2}>{message}</color>\n";
        }
        
        /// <summary>
        /// Expects at least three entries already on the 0–255 scale, such as ToByteInts output;
        /// 128 is written as 80, and the byte cast keeps only the low eight bits of larger values.
        /// </summary>
        private static string GetColorFullColorLog(string message, int[] colors)
        {
            return $"<color=#{(byte)colors[0]:X2}{(byte)colors[1]:X2}{(byte)colors[2]:X2}>{message}</color>\n";
        }
    }
}
