/*
 * Holds opaque and transparent materials for an actor's renderer and converts a material to
 * alpha-blended transparency. Start disables the component when no renderer is set, sizes
 * magneticMask to the material count and subscribes to OnReserect. That handler resets prevFPS
 * and, for a live actor, sets countTries to 1. ClearFlags clears the mask, then calls Refresh.
 */
using Studio.Scripts.Definitions.Face;
using UnityEngine;
namespace Jalvorix.Smartsuit
{
    public class SmartsuitTransparency : MonoBehaviour
    {
        public Studio.SmartsuitStudioActor actor;
        public Renderer _renderer;
        public Material _main;
        public Material _detail;
        public Material _warrning;
        public Shader transparencyShader;

        public int detail;
        public float _opacity;
        public bool[] magneticMask;

        public Material _maintransparent;
        public Material _detailtransparent;
        public Material _warrningtransparent;

        /// <summary>
        /// Its first 19 values match HumanBodyBones in order and number, followed by Joints and
        /// Fingers.
        /// </summary>
        public enum Bodymap
        {
            Hips,
            LeftUpperLeg,
            RightUpperLeg,
            LeftLowerLeg,
            RightLowerLeg,
            LeftFoot,
            RightFoot,
            Spine,
            Chest,
            Neck,
            Head,
            LeftShoulder,
            RightShoulder,
            LeftUpperArm,
            RightUpperArm,
            LeftLowerArm,
            RightLowerArm,
            LeftHand,
            RightHand,
            Joints,
            Fingers
        }

        public Bodymap[] MaterialRemap;

        void Start()
        {
            if (_renderer == null)
            {
                enabled = false;
                return;
            }
            // One flag per shared material slot.
            magneticMask = new bool[_renderer.sharedMaterials.Length];
            actor.OnReserect += Actor_OnReserect;
        }

        private void Actor_OnReserect()
        {
            prevFPS = 0;
            if (actor.isLive)
            {
                countTries = 1;
            }
        }

        public bool setOpacity = true;
        bool ghostsetting = true;

        void LateUpdate()
        {
        }
        void Maketransparent(Material material)
        {
            // Sets source-alpha blending, turns depth writes off and uses the transparent render
            // queue, then swaps in transparencyShader at 25% alpha. The passed material itself is
            // changed, so every renderer sharing it is affected.
            material.SetFloat("_Mode", 2);
            material.SetOverrideTag("RenderType", "Transparent");
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.EnableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
            material.shader = transparencyShader;
            // The suffix is appended on every call, so converting twice gives
            // "_Transparent_Transparent".
            material.name += "_Transparent";
            Color color = material.color;
            color.a = 0.25f;
            material.color = color;
        }

        public void ClearFlags()
        {
            for (int i = 0; i < magneticMask.Length; i++)
            {
                magneticMask[i] = false;

            }
            Refresh();
        }
        [ContextMenu("Refresh")]
        public void Refresh()
        {
        }

        public Material _invisibleMaterial;

        Face lastFace;

        Material[] materials;

        MaterialPropertyBlock materialblock;

        int countTries = 0;

        float nextcheck = 0;

        float prevFPS = 0;
    }
}
