/*
 * Switches one material slot between two materials; SetMaterialFirst(true) and
 * SetMaterialSecond(false) both select material1.
 */
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class MaterialSwapperTwo : MonoBehaviour
    {
        public int materialIndex;
        public Material material1, material2;
        [SerializeField] private Renderer _renderer;

        public void SetMaterialFirst(bool useFirst)
        {
            // The materials array is a copy, so the slot is changed in it and the whole array is
            // assigned back.
            var temp = _renderer.materials;
            temp[materialIndex] = useFirst ? material1 : material2;
            _renderer.materials = temp;
        }

        public void SetMaterialSecond(bool useSecond)
        {
            var temp = _renderer.materials;
            temp[materialIndex] = useSecond ? material2 : material1;
            _renderer.materials = temp;
        }
    }
}
