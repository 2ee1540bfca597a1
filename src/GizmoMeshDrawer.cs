using UnityEngine;

public class GizmoMeshDrawer : MonoBehaviour
{
    private MeshFilter _meshFilter;
    private Mesh _mesh;
    private MeshRenderer _meshRenderer;
    public static GizmoMeshDrawer I;

    // Start is called before the first frame update
    private void Start()
    {
        I = this;
        _meshFilter = GetComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();
    }

    public static void SnapShotMesh(SkinnedMeshRenderer skinnedMeshRenderer, Color colortint)
    {
        if (I == null)
        {
            return;
        }
        // The mesh is created once, and later snapshots bake into the same object.
        if (I._mesh == null)
        {
            I._mesh = new Mesh();
        }

        skinnedMeshRenderer.BakeMesh(I._mesh);
        I._meshFilter.sharedMesh = I._mesh;
        I._meshRenderer.materials = skinnedMeshRenderer.materials;

        // The property block overrides _Color on this renderer without changing the shared
        // materials.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetColor("_Color", colortint);
        I._meshRenderer.SetPropertyBlock(block);
        I._meshRenderer.enabled = true;
        // Only position and rotation are copied; the renderer keeps its own scale.
        I._meshRenderer.transform.position = skinnedMeshRenderer.transform.position;
        I._meshRenderer.transform.rotation = skinnedMeshRenderer.transform.rotation;
    }

    // this should be set every update since snapshotmesh is only called once
    public static void SetColor(Color colortint)
    {
        // This replaces the renderer's whole property block, so the colour set here is the only
        // override left.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetColor("_Color", colortint);
        I._meshRenderer.SetPropertyBlock(block);
    }

    public static void Release()
    {
        // Only hides the renderer; the baked mesh stays for the next snapshot.
        I._meshRenderer.enabled = false;
    }




    private void LateUpdate()
    {

    }
}
