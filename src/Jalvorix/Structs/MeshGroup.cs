/*
 * A mesh with up to three materials. Ready needs only the mesh and the first material.
 */
using UnityEngine;

namespace Jalvorix.Structs
{
    [System.Serializable]
    public struct meshGroup
    {
        public Mesh mesh;
        public Material material;
        public Material material2;
        public Material material3;

        public bool Ready => mesh != null && material != null;
    }
}
