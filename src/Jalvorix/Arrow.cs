/*
 * Draws a colored arrow mesh along a vector, plus a debug ray, through the instance that Awake
 * stores in I, which the static Draw needs.
 */
using System;
using UnityEngine;

namespace Jalvorix
{
    public class Arrow : MonoBehaviour
    {
        [Serializable]
        public struct meshGroup
        {
            public Mesh mesh;
            public Material material;
        }

        public static Arrow I;

        public meshGroup _arrow;

        private MaterialPropertyBlock block;

        public int layer;

        private void Awake()
        {
            I = this;

            block = new MaterialPropertyBlock();
            block.Clear();

        }


        public void draw(Vector3 start, Vector3 point, Color color)
        {
            Debug.DrawRay(start, point, color);

            block.SetColor("_Color", color);
            // The mesh faces the vector and is scaled uniformly by its length, so length 2 doubles
            // the mesh. DrawMesh shows it for this frame only.
            Graphics.DrawMesh(_arrow.mesh, Matrix4x4.TRS(start, Quaternion.LookRotation(point), Vector3.one * point.magnitude), _arrow.material, layer, null, 0, block);
        }

        public static void Draw(Vector3 start, Vector3 point, Color color)
        {
            I.draw(start, point, color);
        }
    }
}
