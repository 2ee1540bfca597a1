/*
 * Holds a preview animation made of a skeleton, raw per-bone keys and per-property curve bindings,
 * whose frames mirror Unity keyframe fields. Clone on the animation clones the skeleton, the raw
 * animation and every binding, and thins each binding's frames to the requested frame rate.
 * FrameTime reads its times from the hips track of the raw animation.
 */
using System.Collections.Generic;
using UnityEngine;

internal class JalvorixPreviewFrame
{
    public float time;
    public float value;
    public float inTangent;
    public float inWeight;
    public float outTangent;
    public float outWeight;
    public AnimationWeightMode weightMode;
    public int tangentMode;

    public JalvorixPreviewFrame Clone()
    {
        return new JalvorixPreviewFrame()
        {
            time = this.time,
            value = this.value,
            inTangent = this.inTangent,
            outTangent = this.outTangent,
            inWeight = this.inWeight,
            outWeight = this.outWeight,
            weightMode = this.weightMode,
            tangentMode = this.tangentMode
        };
    }
}

internal class JalvorixPreviewBinding
{
    public string path;
    public string propertyName;
    public AnimationType type;
    public JalvorixPreviewFrame[] frames;
    public int TotalFrames 
    { 
        get
        {
            if(frames!=null)
            {
                return frames.Length;
            }

            return 0;
        }
    }

    /// <summary>
    /// Keeps the first frame at or after each 1/fps step, and the threshold advances by one
    /// interval per kept frame rather than jumping to that frame's time. With fps 10 and frames at
    /// 0, 0.35 and 0.36, all three are kept, because the threshold only moves to 0.1, then 0.2,
    /// then 0.3.
    /// </summary>
    public JalvorixPreviewBinding Clone(float fps = 1000)
    {
        float rateInSeconds = 1f / fps;
        float currentTimeInSeconds = 0;

        List<JalvorixPreviewFrame> framesToKeep = new List<JalvorixPreviewFrame>();
        foreach(JalvorixPreviewFrame frame in frames)
        {
            if(frame.time >= currentTimeInSeconds)
            {
                framesToKeep.Add(frame.Clone());
                currentTimeInSeconds += rateInSeconds;
            }
        }

        return new JalvorixPreviewBinding()
        {
            path = this.path,
            propertyName = this.propertyName,
            type = this.type,
            frames = framesToKeep.ToArray()
        };
    }
}

internal class JalvorixPreviewAnimation
{
    public bool supportsIK;
    public Skeleton skeleton;
    public float startTime;
    public float endTime;
    public float duration;

    public BoneRawAnimation rawAnimation;
    public JalvorixPreviewBinding[] bindings;

    public int TotalBindings 
    { 
        get
        {
            if (bindings != null)
            {
                return bindings.Length;
            }

            return 0;
        }
    }

    public JalvorixPreviewAnimation Clone(float fps = 1000)
    {
        JalvorixPreviewAnimation clone = new JalvorixPreviewAnimation();
        clone.supportsIK = supportsIK;
        clone.skeleton = skeleton.Clone();
        MLDebug.Log(skeleton.BoneCount);
        clone.startTime = startTime;
        clone.endTime = endTime;
        clone.duration = duration;
        clone.rawAnimation = rawAnimation.Clone(fps);

        // Sized from TotalBindings, so each source binding fills one slot in the same order.
        clone.bindings = new JalvorixPreviewBinding[TotalBindings];

        int index = 0;
        foreach(JalvorixPreviewBinding binding in bindings)
        {
            clone.bindings[index]=binding.Clone(fps);
            index++;
        }

        return clone;
    }

    /// <summary>
    /// Clamps the frame to the hips key range, e.g. with 100 keys a frame of 150 reads key 99; with
    /// no hips keys it returns 0.
    /// </summary>
    public float FrameTime(int frame)
    {
        BoneCurveKey[] hipsAnimation = rawAnimation.Get(HumanBodyBones.Hips);

        if(hipsAnimation.Length>0)
        {
            frame = Mathf.Clamp(frame, 0, hipsAnimation.Length - 1);

            return hipsAnimation[frame].time;
        }

        return 0;
    }
}
