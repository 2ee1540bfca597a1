/*
 * Test component that fills its RawImage with randomly colored columns by running a compute
 * shader. It runs from the context menu or on every frame the A key is held. It sizes a
 * RenderTexture to the RectTransform, builds one Column per pixel of width, uploads them,
 * dispatches CSMain and shows the texture.
 */
using System.Runtime.InteropServices;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class DrawingColumnsTest : MonoBehaviour
{
    private RawImage img;

    public ComputeShader shader;

    private RenderTexture tex;

    
    [ContextMenu("RunShader")]
    private void RunShader()
    {
        RectTransform rect = this.GetComponentPerformance<RectTransform>();

        int width = (int) rect.rect.width;
        int height = (int) rect.rect.height;

        Debug.Log("Creating Texture");


        // The texture is reused unless it is missing or its size no longer matches the rect.
        if (!tex)
        {
            tex = new RenderTexture((int) rect.rect.width, (int) rect.rect.height, 1);
        }
        else
        {
            if (tex.width != width || tex.height != height)
            {
                tex = new RenderTexture((int) rect.rect.width, (int) rect.rect.height, 1);
            }
        }

        // Random write is turned on before Create so that the kernel can write into Result.
        tex.enableRandomWrite = true;
        tex.Create();

        var kernel = shader.FindKernel("CSMain");

        shader.SetTexture(kernel, "Result", tex);

        var columns = new Column[(int) rect.rect.width];


        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].color = new Vector4(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 1f);
            // Every column gets full height 1 and an opaque random color.
            columns[i].height = 1;
        }

        ComputeBuffer buf = new ComputeBuffer(columns.Length, Marshal.SizeOf(typeof(Column)));
        buf.SetData(columns);


        shader.SetBuffer(kernel, "Columns", buf);
        shader.SetVector("DefaultColor", Color.black);
        shader.SetFloat("zero", 0.5f);

        shader.SetBool("Fill", true);


        // For example, a rect 320 wide gives 20 thread groups on X, and the height gives one group
        // per row.
        var threadsX = (int) rect.rect.width / 16;
        var threadsY = (int) rect.rect.height / 1;
        Debug.Log("Dispatching");
        shader.Dispatch(kernel, threadsX, threadsY, 1);

        buf.Release();
        buf.Dispose();


        img = this.GetComponentPerformance<RawImage>();
        img.texture = tex;
    }


    private void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            RunShader();
        }
    }
}
