/*
 * Drives a face mesh's blend shapes from the face of the parent entry. Start strips the prefix and
 * postfix from each blend shape name and caches the names in mesh order, so a name's position in
 * the list is its blend shape index. LateUpdate then sets the weight for each action whose
 * blendShape matches a cached name; actions with other names are skipped.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class FaceApplyTo3D : MonoBehaviour
    {
        [SerializeField] private SkinnedMeshRenderer skin;
        private readonly List<string> blendShapes = new List<string>();

        [SerializeField] private string prefix;
        [SerializeField] private string postfix;


        private Definitions.Face.Face face => this.GetComponentInParentPerformance<DataViewEntry<Definitions.Face.Face>>().Value;

        void Start()
        {
            if (!skin)
            {
                skin = this.GetComponentInChildrenPerformance<SkinnedMeshRenderer>();
            }

            blendShapes.AddRange(getBlendShapeNames());
        }


        private IEnumerable<string> getBlendShapeNames()
        {
            var mesh = skin.sharedMesh;
            var paths = new string[mesh.blendShapeCount];
            for (var i = 0; i < mesh.blendShapeCount; i++)
            {
                var fullName = mesh.GetBlendShapeName(i);
                // For example, prefix "face." and an empty postfix turn "face.jawOpen" into
                // "jawOpen". A name shorter than prefix plus postfix makes Substring throw.
                paths[i] = fullName.Substring(prefix.Length, fullName.Length - prefix.Length - postfix.Length);
            }

            return paths;
        }

        void LateUpdate()
        {
            foreach (var action in face.actions)
            {
                var index = blendShapes.IndexOf(action.blendShape);
                if (index != -1)
                {
                    skin.SetBlendShapeWeight(index, action.value);
                }
            }
        }
    }
}
