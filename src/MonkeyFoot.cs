/*
 * Keeps a humanoid's contact point from sliding. It tracks the lowest of a set of bone transforms,
 * measured in this object's local space. Each LateUpdate shifts the hips so that bone stays where
 * it was the previous frame, and it pins a newly chosen lowest bone to the root's ground plane.
 * With TransformMotion, the hips' horizontal offset is passed on to this object's position. An
 * AnimatorCopyBlendPose's liveHipsnLegs scales every correction, and hotkeys toggle the GUI,
 * sticking and feet blending. Start has to succeed on a humanoid Animator before LateUpdate can
 * run.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class MonkeyFoot : MonoBehaviour
{
    /// <summary>
    /// World position the current contact bone is held to.
    /// </summary>
    Vector3 monkeyPosition = Vector3.zero;
    public bool monkey = true;
    public bool putonground = true;
    public KeyCode guiKey = KeyCode.R;
    public KeyCode stickyKey = KeyCode.S;
    public KeyCode useMyFeetKey = KeyCode.F;
    public AnimatorCopyPose copypose;
    public Animator animator;
    public Transform[] monkeyBones;

    /// <summary>
    /// The axis masks affect only the root motion applied under TransformMotion.
    /// </summary>
    private bool canMoveX = true;
    private bool canMoveY = true;
    private bool canMoveZ = true;

    private Transform[] allMonkeyPoints;
    private Transform hip;
    private int monkeybone;
    public bool TransformMotion;
    public bool useOnlyDefinedMonkies = false;
    public bool gui;
    public bool controlFeetBlending = false;
    bool usingfeet = false;

    public void SetEnabledMoveAxis(bool xAxis = true, bool yAxis = true, bool zAxis = true)
    {
        canMoveX = xAxis;
        canMoveY = yAxis;
        canMoveZ = zAxis;
    }

    void Start()
    {
        // A non-humanoid animator disables the component, so LateUpdate never runs with unset
        // bones.
        if (!animator.isHuman)
        {
            enabled = false;
            return;
        }

        System.Collections.Generic.List<Transform> points = new System.Collections.Generic.List<Transform>();

        if (!useOnlyDefinedMonkies)
        {
            // Walks bone indices 0 to 54 as HumanBodyBones, skipping bones the avatar does not
            // map.
            Transform[] monkeys = new Transform[55];
            for (int i = 0; i < monkeys.Length; i++)
            {
                Transform bone = animator.GetBoneTransform((HumanBodyBones)i);
                if (bone != null)
                {
                    points.Add(bone);
                }
            }
        }
        hip = animator.GetBoneTransform(HumanBodyBones.Hips);
        // Extra bones are appended after the humanoid ones. The list must end up non-empty, since
        // index 0 is read below.
        if(monkeyBones != null){
            for (int i = 0; i < monkeyBones.Length; i++)
            {
                if (monkeyBones[i] != null)
                {
                    points.Add(monkeyBones[i]);
                }
            }
        }
        allMonkeyPoints = points.ToArray();
        monkeybone = LowsetBone();
        monkeyPosition = allMonkeyPoints[monkeybone].position;
    }

    /// <summary>
    /// Picks the bone with the smallest local y under this object. The 10000 start lets any
    /// realistic height win, null entries are skipped, and 0 is returned if none qualifies.
    /// </summary>
    int LowsetBone()
    {
        float height = 10000;
        int bone = 0;
        for (int i = 0; i < allMonkeyPoints.Length; i++)
        {
            if (allMonkeyPoints[i] != null)
            {
                float newHeight = transform.InverseTransformPoint(allMonkeyPoints[i].position).y;
                if (newHeight < height)
                {
                    height = newHeight;
                    bone = i;
                }
            }
        }
        return bone;
    }
    /// <summary>
    /// Drops a world point onto this object's local y = 0 plane.
    /// </summary>
    Vector3 ClampYtoRoot(Vector3 pos)
    {
        Vector3 p = transform.InverseTransformPoint(pos); p.y = 0;
        return transform.TransformPoint(p);
    }
    void LateUpdate()
    {

        // KeyState.KeyEdit suppresses all three hotkeys.
        if (!KeyState.KeyEdit && Input.GetKeyDown(guiKey))
            gui = !gui;

        if (!KeyState.KeyEdit && Input.GetKeyDown(stickyKey))
            monkey = !monkey;

        if (!KeyState.KeyEdit && Input.GetKeyDown(useMyFeetKey))
            usingfeet = !usingfeet;

        // While the copied pose is not moving, everything below is skipped, including feet
        // blending.
        if (copypose && !copypose.move)
        {
            return;
        }

        // Without a blend pose the correction is applied in full.
        float blend = 1;
        if (copypose is AnimatorCopyBlendPose)
        {
            blend = ((AnimatorCopyBlendPose)copypose).liveHipsnLegs;
        }

        if (monkey)
        {
            // Example: if animation carries the contact bone 0.1 along +x, the hips move 0.1 times
            // blend along -x, and the bone then becomes the new target.
            Vector3 delta = monkeyPosition - allMonkeyPoints[monkeybone].position;
            hip.position += delta * blend;
            monkeyPosition = allMonkeyPoints[monkeybone].position;

            // When a different bone becomes lowest, its target is its own position projected onto
            // the root's ground plane. The hips shift so the bone lands there, and the target is
            // read again afterward.
            int monkey0 = LowsetBone();
            if (monkeybone != monkey0)
            {
                monkeybone = monkey0;
                monkeyPosition = allMonkeyPoints[monkeybone].position;
                monkeyPosition = ClampYtoRoot(monkeyPosition);
                delta = monkeyPosition - allMonkeyPoints[monkeybone].position;
                hip.position += delta * blend;
                monkeyPosition = allMonkeyPoints[monkeybone].position;
                monkeyPosition = ClampYtoRoot(monkeyPosition);
            }



            if (TransformMotion)
            {
                Vector3 lp = hip.localPosition;
                // The hips' horizontal offset is taken off the hips, and the same share of it is
                // handed to the root.
                hip.localPosition = Vector3.Lerp(hip.localPosition, new Vector3(0, lp.y, 0), blend);
                lp.y = 0;
                // y is already zeroed; the masks clear x or z when those axes are disabled.
                lp = new Vector3(canMoveX ? lp.x : 0f, canMoveY ? lp.y : 0f, canMoveZ ? lp.z : 0f);

                if (blend > 0)
                {
                    // The Lerp equals adding lp times blend to the position.
                    transform.position = Vector3.Lerp(transform.position, transform.position + lp, blend);
                }
                // Moving the root moved every bone, so the target is read again and grounded.
                monkeyPosition = allMonkeyPoints[monkeybone].position;
                monkeyPosition = ClampYtoRoot(monkeyPosition);
            }

        }
        else
            resetpos();

        if (controlFeetBlending && copypose is AnimatorCopyBlendPose)
        {
            // Ramps liveHipsnLegs toward 1 while usingfeet is set and toward 0 otherwise, at one
            // unit per second. Example: 0.5 with a 0.02 s frame becomes 0.52.
            blend = Mathf.Clamp01(blend + (usingfeet ? 1 : -1) * Time.deltaTime);

            ((AnimatorCopyBlendPose)copypose).liveHipsnLegs = blend;
        }

    }
    /// <summary>
    /// Used when sticking is off. It picks the lowest bone again and, if putonground, moves the
    /// hips so that bone reaches world y = 0 rather than the root's plane.
    /// </summary>
    void resetpos()
    {
        monkeybone = LowsetBone();
        monkeyPosition = allMonkeyPoints[monkeybone].position;
        if (putonground)
        {
            monkeyPosition.y = 0;
            Vector3 delta = monkeyPosition - allMonkeyPoints[monkeybone].position;
            hip.position += delta;
        }
    }

    void OnGUI()
    {
        if (!gui)
            return;

        // A 200 by 100 area in the bottom-left corner of the screen holds the sticking toggle.
        GUILayout.BeginArea(new Rect(0, Screen.height - 100, 200, 100));
        monkey = GUILayout.Toggle(monkey, "NoslipMonkey");
        GUILayout.EndArea();
    }

}
