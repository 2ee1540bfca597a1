/*
 * Plays the mesh's blend shapes as a sequence driven by frame from 0 to 1, in edit mode as well as
 * in play, cross-fading the two neighbouring shapes and setting every other shape to zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlendShapeSequence : MonoBehaviour
{
    public SkinnedMeshRenderer SMR;

    [Range(0f, 1f)]
    public float frame;

    void Start() {
        if ( SMR == null )
        {
            SMR = GetComponent<SkinnedMeshRenderer>();
        }
    }

    void LateUpdate()
    {
        if ( SMR == null )
        {
            return;
        }
        var f = Mathf.Clamp01(frame);
        var max = SMR.sharedMesh.blendShapeCount - 1;
        var  index = Mathf.FloorToInt( f * max);

        // With 5 shapes and frame 0.6, f*max is 2.4, so shape 2 gets weight 60 and shape 3 gets
        // 40.
        var  weight = (f * max - index) * 100;
        var nextIndex = Mathf.Min(max, index + 1);

        for (int i =0; i<max+1; i++)
        {
            if(i == index)
            {
                SMR.SetBlendShapeWeight(i, 100 - weight );
            }
            else if (i == nextIndex)
            {
                SMR.SetBlendShapeWeight(i, weight);
            }
            else
            {
                SMR.SetBlendShapeWeight(i, 0);
            }
        }
    }
}
