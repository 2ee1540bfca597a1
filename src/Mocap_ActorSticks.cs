/*
 * Builds a stick-figure skeleton scaled to an actor height. Each Puppet.Limp bone gets a length,
 * an offset from its parent, a pointing direction and a roll vector. MakeGameObjects turns the
 * sticks into a GameObject hierarchy using Puppet.ParentOfBone, and CreatePuppet bends the limbs
 * slightly and wraps the root in a Puppet. Start builds a hierarchy with the default height under
 * this object. DrawSticks traces a run of sticks with debug lines.
 */
using System.Linq;
using UnityEngine;

public class Mocap_ActorSticks : MonoBehaviour
{
    /// <summary>
    /// Position is an offset from the parent joint, Direction is where the bone points, and
    /// RollDirection fixes its twist.
    /// </summary>
    public struct BoneStick
    {
        public float Length;
        public Vector3 Position;
        public Vector3 Direction;
        public Vector3 RollDirection;

        public BoneStick(float length, Vector3 position, Vector3 direction, Vector3 upvector)
        {
            Length = length;
            Position = position;
            Direction = direction;
            RollDirection = upvector;
        }
    }
    private BoneStick[] _sticks;

    static Quaternion rotationOfStick(BoneStick stick)
    {
        // Direction becomes the forward axis and RollDirection the up hint.
        return Quaternion.LookRotation(stick.Direction, stick.RollDirection);
    }

    void Start()
    {
        _sticks = init_sticklimps();

        MakeGameObjects(_sticks, transform);
    }

    static Transform[] MakeGameObjects(BoneStick[] sticks, Transform root)
    {
        Transform[] p = new Transform[sticks.Length];


        for (int i = 0; i < p.Length; i++)
        {
            // Each object is named after the Puppet.Limp value equal to its array index.
            GameObject boneGO = new GameObject(((Puppet.Limp)i).ToString());

            p[i] = boneGO.transform;
        }

        // Positions are set in index order, each from the parent's world position at that moment.
        // Rotation is set in world space, not relative to the parent. The highest index is left
        // out here.
        for (int i = 0; i < p.Length - 1; i++)
        {
            p[i].parent = p[(int)Puppet.ParentOfBone((Puppet.Limp)i)];
            p[i].position = p[i].parent.position + sticks[i].Position;
            p[i].rotation = rotationOfStick(sticks[i]);
        }

        // Puppet.Limp.LastBone is attached to root at local zero, which carries any bones under it
        // along.
        p[(int)Puppet.Limp.LastBone].parent = root;
        p[(int)Puppet.Limp.LastBone].localPosition = Vector3.zero;

        return p;
    }

    static BoneStick[] init_sticklimps(float ActorHeight = 1.8f)
    {
        // The array length is the largest Puppet.Limp value plus one, so every limb value indexes
        // into it.
        BoneStick[] sticks = new BoneStick[(int)System.Enum.GetValues(typeof(Puppet.Limp)).Cast<Puppet.Limp>().Last() + 1];


        /* body */
        float neckLength = 0.12f;
        // At the default 1.8 height: hipLength is 0.24, headLength 0.18, footHeight 0.036,
        // pelvisHeight 0.09 and hipHeight 0.81. neckLength, shoulderWidth and shoulderHeight are
        // fixed and do not scale.
        float hipLength = ActorHeight / 7.5f;
        float shoulderWidth = 0.25f;

        /* main body proportions */
        float shoulderHeight = 0.4f;
        float headLength = ActorHeight * 0.1f;
        float footHeight = ActorHeight * 0.02f;
        float pelvisHeight = ActorHeight * 0.05f;
        float hipHeight = ActorHeight * 0.5f - pelvisHeight;

        // At 1.8: torsoLength = 1.8 - 0.81 - 0.12 - 0.24 = 0.63, split as 0.189 pelvis, 0.252
        // chest and 0.189 spine.
        float torsoLength = ActorHeight - hipHeight - neckLength - hipLength;
        float pelvisBoneLength = torsoLength * 0.3f;
        float chestLength = torsoLength * 0.4f;
        float spineLength = torsoLength - pelvisBoneLength - chestLength;

        float shoulderWidthBone = ActorHeight * 0.1f;
        // At 1.8: shoulderWidthBone is 0.18, neckToShoulder = (1.8 - 0.4) / 2 - 0.18 = 0.52, and
        // waistHeight is 0.9.
        float neckToShoulder = (ActorHeight - shoulderHeight) / 2 - shoulderWidthBone;
        float waistHeight = hipHeight + pelvisHeight;

        /* body */
        sticks[(int)Puppet.Limp.Hips] = new BoneStick(pelvisBoneLength, Vector3.up * waistHeight, Vector3.up, Vector3.back);
        // Each spine piece is offset upward by its parent's length, so it starts where the
        // previous stick ends. The head stick's length is hipLength.
        sticks[(int)Puppet.Limp.Spine] = new BoneStick(spineLength, Vector3.up * pelvisBoneLength, Vector3.up, Vector3.back);
        sticks[(int)Puppet.Limp.Chest] = new BoneStick(chestLength, Vector3.up * spineLength, Vector3.up, Vector3.back);
        sticks[(int)Puppet.Limp.Neck] = new BoneStick(neckLength, Vector3.up * chestLength, Vector3.up, Vector3.back);
        sticks[(int)Puppet.Limp.Head] = new BoneStick(hipLength, Vector3.up * neckLength, Vector3.up, Vector3.back);

        /* right */
        /* leg */
        sticks[(int)Puppet.Limp.UpperLegRight] = new BoneStick(hipHeight / 2, Vector3.left * shoulderWidth / 2, Vector3.down, Vector3.left);
        // Upper legs sit half the shoulder width to each side, and knees and ankles sit half the
        // hip height below their parent (0.405 at 1.8). Legs point down and feet point forward.
        sticks[(int)Puppet.Limp.LowerLegRight] = new BoneStick(hipHeight / 2, Vector3.down * hipHeight / 2, Vector3.down, Vector3.left);
        sticks[(int)Puppet.Limp.FootRight] = new BoneStick(headLength, Vector3.down * hipHeight / 2, Vector3.forward, Vector3.up);
        // Toes sit a pelvis height below the ankle and one head length in front of it.
        sticks[(int)Puppet.Limp.ToesRight] = new BoneStick(footHeight, Vector3.down * pelvisHeight + Vector3.forward * headLength, Vector3.forward, Vector3.up);

        /* left */
        /* leg */
        sticks[(int)Puppet.Limp.UpperLegLeft] = new BoneStick(hipHeight / 2, Vector3.right * shoulderWidth / 2, Vector3.down, Vector3.right);
        sticks[(int)Puppet.Limp.LowerLegLeft] = new BoneStick(hipHeight / 2, Vector3.down * hipHeight / 2, Vector3.down, Vector3.right);
        sticks[(int)Puppet.Limp.FootLeft] = new BoneStick(headLength, Vector3.down * hipHeight / 2, Vector3.forward, Vector3.up);
        sticks[(int)Puppet.Limp.ToesLeft] = new BoneStick(footHeight, Vector3.down * pelvisHeight + Vector3.forward * headLength, Vector3.forward, Vector3.up);

        /* right */
        sticks[(int)Puppet.Limp.RightShoulder] = new BoneStick(shoulderHeight / 2, Vector3.up * chestLength, Vector3.left, Vector3.up);
        // Shoulders start one chest length above the chest. The arm segments then chain outward
        // along x, left for the right side and right for the left side.
        sticks[(int)Puppet.Limp.RightUpperArm] = new BoneStick(neckToShoulder / 2, Vector3.left * shoulderHeight / 2, Vector3.left, Vector3.up);
        sticks[(int)Puppet.Limp.RightLowerArm] = new BoneStick(neckToShoulder / 2, Vector3.left * neckToShoulder / 2, Vector3.left, Vector3.up);
        sticks[(int)Puppet.Limp.RightHand] = new BoneStick(shoulderWidthBone / 2, Vector3.left * neckToShoulder / 2, Vector3.left, Vector3.up);

        /* left */
        sticks[(int)Puppet.Limp.LeftShoulder] = new BoneStick(shoulderHeight / 2, Vector3.up * chestLength, Vector3.right, Vector3.up);
        sticks[(int)Puppet.Limp.LeftUpperArm] = new BoneStick(neckToShoulder / 2, Vector3.right * shoulderHeight / 2, Vector3.right, Vector3.up);
        sticks[(int)Puppet.Limp.LeftLowerArm] = new BoneStick(neckToShoulder / 2, Vector3.right * neckToShoulder / 2, Vector3.right, Vector3.up);
        sticks[(int)Puppet.Limp.LeftHand] = new BoneStick(shoulderWidthBone / 2, Vector3.right * neckToShoulder / 2, Vector3.right, Vector3.up);

        return sticks;
    }
    
    /// <summary>
    /// Uses the given height, then turns the lower legs and lower arms 10 degrees about local y in
    /// opposite directions before wrapping root in a Puppet.
    /// </summary>
    public static Puppet CreatePuppet(Transform root, float height)
    {
        Transform[] p = MakeGameObjects(init_sticklimps(height), root);
        p[(int)Puppet.Limp.LowerLegRight].localRotation = Quaternion.Euler(0, -10, 0);
        p[(int)Puppet.Limp.LowerLegLeft].localRotation = Quaternion.Euler(0, 10, 0);
        p[(int)Puppet.Limp.LeftLowerArm].localRotation = Quaternion.Euler(0, -10, 0);
        p[(int)Puppet.Limp.RightLowerArm].localRotation = Quaternion.Euler(0, 10, 0);

         return  new Puppet(root);
    }

    /// <summary>
    /// Walks indices starti through endi as one chain, adding each Position to the previous joint
    /// rather than following ParentOfBone. It returns the joint at returni, or at endi when returni
    /// is negative, or startp if returni is never reached.
    /// </summary>
    private Vector3 DrawSticks(Vector3 startp, int starti, int endi, int returni)
    {
        Vector3 p = startp;
        Vector3 r = startp;
        if (returni < 0) returni = endi;
        for (int i = starti; i <= endi; i++)
        {
            Vector3 pos = p + _sticks[i].Position;
            Vector3 point = pos + _sticks[i].Direction.normalized * _sticks[i].Length;

            // The red ray marks each joint, the yellow line spans the bone's length, and the short
            // blue ray shows its roll.
            Debug.DrawRay(pos, Vector3.one, Color.red);
            p = pos;
            Debug.DrawLine(pos, point, Color.yellow);
            Debug.DrawRay(pos, _sticks[i].RollDirection * 0.1f, Color.blue);

            if (i == returni) r = p;
        }
        return r;
    }

    private void DrawSticks()
    {
    }

    void Update()
    {
    }
}
