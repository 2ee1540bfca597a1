/*
 * At startup spawns 1000 copies of Prefab at random whole-number positions and gives each its own
 * random color through a MaterialPropertyBlock, with instancing switched on for InstancedMaterial
 * so the renderer can batch them.
 */
using UnityEngine;

public class SimpleGPUInstancingExample : MonoBehaviour
{
    public Transform Prefab;

    public Material InstancedMaterial;

    private void Awake()
	{
        InstancedMaterial.enableInstancing = true;

        int instanceCount = 5;
		for (int i = 0; i < 1000; i++)
        {
            // Random.Range with int arguments excludes the max, so x and z fall in -5..4 and y,
            // offset by instanceCount, in 0..9.
            var position = new Vector3(Random.Range(-instanceCount, instanceCount), instanceCount + Random.Range(-instanceCount, instanceCount), Random.Range(-instanceCount, instanceCount));
            Transform trans = Instantiate(Prefab, position, Quaternion.identity);
            // A fresh block per object keeps each color separate while the renderers keep sharing
            // one material.
            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            Color color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
            properties.SetColor("_Color", color);
            trans.GetComponent<MeshRenderer>().SetPropertyBlock(properties);
            // The above example is similar to using shared material with nstance parameters from the MeshRender
        }
    }
}
