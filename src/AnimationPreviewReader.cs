/*
 * Parses a binary preview animation from a byte array or a file into a JalvorixPreviewAnimation,
 * and turns its curve bindings into an AnimationPlaceholder. Both Read overloads wrap the data in
 * a BinaryReader for ReadStream, which reads in fixed order: header, Int32 version, skeleton
 * bones, start, end and duration floats, per-bone keyframe tracks, then curve bindings with their
 * frames. Binding, string and frame counts go through ReadCount before any array is allocated.
 */
using System.IO;
using UnityEngine;

class AnimationPreviewReader
{
    private static readonly byte[] magicNumber = new byte[] { 0, 1, 2, 3 };

    /// <summary>
    /// The Int32 read after the header must equal this value, otherwise ReadStream throws a
    /// UnityException.
    /// </summary>
    const int versionNumber = 1;

    public static JalvorixPreviewAnimation Read(byte[] bytes)
    {
        using (var stream = new MemoryStream(bytes))
        using (var reader = new BinaryReader(stream))
        {
            return ReadStream(reader);
        }
    }

    public static JalvorixPreviewAnimation Read(string path)
    {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        using (var reader = new BinaryReader(stream))
        {
            return ReadStream(reader);
        }
    }

    private static JalvorixPreviewAnimation ReadStream(BinaryReader br)
    {
        // Advances past the header, whose length is taken from magicNumber.
        br.ReadBytes(magicNumber.Length);

        int version = br.ReadInt32();

        if (version != versionNumber)
        {
            throw new UnityException("Can't read file");
        }

        var animation = new JalvorixPreviewAnimation();
        // Starts true and is cleared below if a hand or foot key lies under the ground threshold.
        animation.supportsIK = true;
        animation.skeleton = new Skeleton();

        // Each bone record is an Int32 index and ten floats (position x, y, z, rotation x, y, z,
        // w, scale x, y, z), 44 bytes; a truncated stream makes BinaryReader throw
        // EndOfStreamException.
        int skeletonSize = br.ReadInt32();
        for (int k = 0; k < skeletonSize; k++)
        {
            int boneIndex = br.ReadInt32();

            var position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            var rotation = new Quaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            var scale = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

            animation.skeleton.AddBone(boneIndex, new Bone(position, rotation, scale));
        }

        animation.startTime = br.ReadSingle();
        animation.endTime = br.ReadSingle();
        animation.duration = br.ReadSingle();
        animation.rawAnimation = new BoneRawAnimation();

        int numTracks = br.ReadInt32();
        for (int k = 0; k < numTracks; k++)
        {
            int boneIndex = br.ReadInt32();

            // Each key is a time float followed by the same ten pose floats, 44 bytes.
            int numKeys = br.ReadInt32();

            for (int i = 0; i < numKeys; i++)
            {
                float time = br.ReadSingle();

                var position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                var rotation = new Quaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                var scale = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                var key = new BoneCurveKey(time, position, rotation, scale);
                // The bone type comes from the track's position k, so the third track (k = 2)
                // feeds (HumanBodyBones)2.
                var humanBone = (HumanBodyBones)k;

              
                animation.rawAnimation.AddKey(humanBone, key);

                if (animation.supportsIK)
                {
                    if (humanBone == HumanBodyBones.LeftHand || humanBone == HumanBodyBones.RightHand ||
                       humanBone == HumanBodyBones.LeftFoot || humanBone == HumanBodyBones.RightFoot)
                    {
                        // A key at y = -0.02 clears supportsIK while -0.005 does not; once
                        // cleared, the outer check skips further tests.
                        if (position.y < -0.01f)
                        {
                            animation.supportsIK = false;
                        }
                    }
                }
            }

        }

        {
            // 16 is the smallest binding: path length, property length, type and frame count at
            // four bytes each, with empty strings.
            int numBindings = ReadCount(br, 16);
            animation.bindings = new JalvorixPreviewBinding[numBindings];
            for (int i = 0; i < animation.TotalBindings; i++)
            {
                var binding = new JalvorixPreviewBinding();
                // Strings are an Int32 byte count followed by that many ASCII bytes, so the count
                // is checked at one byte each.
                int pathSize = ReadCount(br, 1);
                byte[] path = br.ReadBytes(pathSize);
                binding.path = System.Text.Encoding.ASCII.GetString(path);
                int propSize = ReadCount(br, 1);
                byte[] prop = br.ReadBytes(propSize);
                binding.propertyName = System.Text.Encoding.ASCII.GetString(prop);
                binding.type = (AnimationType)br.ReadInt32();

                // Each frame is six floats and two Int32s, 32 bytes.
                int framesSize = ReadCount(br, 32);
                binding.frames = new JalvorixPreviewFrame[framesSize];
                for (int j = 0; j < binding.TotalFrames; j++)
                {
                    var frame = new JalvorixPreviewFrame();
                    frame.time = br.ReadSingle();
                    frame.value = br.ReadSingle();
                    frame.inTangent = br.ReadSingle();
                    frame.outTangent = br.ReadSingle();
                    frame.inWeight = br.ReadSingle();
                    frame.outWeight = br.ReadSingle();
                    frame.tangentMode = br.ReadInt32();
                    frame.weightMode = (AnimationWeightMode)br.ReadInt32();
                    binding.frames[j] = frame;
                }

                animation.bindings[i] = binding;
            }
        }

        return animation;
    }

    /// <summary>
    /// Reads an Int32 count and throws if it is negative or count × elementSize exceeds the bytes
    /// left; 10 frames of 32 bytes need 320 remaining. The product is taken as long so a large
    /// count cannot overflow int.
    /// </summary>
    private static int ReadCount(BinaryReader br, int elementSize)
    {
        int count = br.ReadInt32();
        long remaining = br.BaseStream.Length - br.BaseStream.Position;
        if (count < 0 || (long)count * elementSize > remaining)
        {
            throw new UnityException("Can't read file");
        }
        return count;
    }

    /// <summary>
    /// Builds one AnimationBindingCurve per binding in order, setting the type to typeof(Animator)
    /// whatever AnimationType was read. Keys keep time, value, tangents and tangentMode but not
    /// weights or weight mode; AnimationCurve.AddKey drops a key whose time matches one already
    /// added.
    /// </summary>
    public static AnimationPlaceholder PreviewToPlaceholder(JalvorixPreviewAnimation animation)
    {
        AnimationPlaceholder placeholder = new AnimationPlaceholder();

        placeholder.curveBindings = new AnimationBindingCurve[animation.TotalBindings];
        int index = 0;

        foreach (var rawBinding in animation.bindings)
        {
            placeholder.curveBindings[index] = new AnimationBindingCurve();


            var binding = new MotionLibraryCurveBinding();
            binding.path = rawBinding.path;
            binding.propertyName = rawBinding.propertyName;
            binding.type = typeof(Animator);

            var curve = new AnimationCurve();
            foreach (var frame in rawBinding.frames)
            {
                var keyframe = new Keyframe(frame.time, frame.value);
                keyframe.inTangent = frame.inTangent;
                keyframe.outTangent = frame.outTangent;
                keyframe.tangentMode = frame.tangentMode;
                curve.AddKey(keyframe);
            }

            placeholder.curveBindings[index].binding = binding;
            placeholder.curveBindings[index].curve = curve;

            index++;
        }

        return placeholder;
    }

}
