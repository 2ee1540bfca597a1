/*
 * At Awake, builds a stick puppet of height Height under this transform, gives every bone a
 * renderer sharing the assigned mesh and material, then calls init.
 */
using UnityEngine;

public class DummyPuppet : MonoPuppet
{
    public Mesh mesh;
    public Material material;

    public float Height = 1.8f;

    void Awake()
    {
        _puppet = Mocap_ActorSticks.CreatePuppet(this.transform, Height);
        for (int i = 0; i < _puppet.Bones.Length; i++)
        {
            MeshFilter mf = _puppet.Bones[i].gameObject.AddComponent<MeshFilter>();
            MeshRenderer mr = _puppet.Bones[i].gameObject.AddComponent<MeshRenderer>();
            mf.sharedMesh = mesh;
            mr.sharedMaterial = material;
        }

        init();
    }
}
