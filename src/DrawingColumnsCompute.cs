/*
 * Paints one vertical column per pixel of texture width into a random-write RenderTexture using a
 * compute shader. PaintColumnTexture checks the inputs and packs colors and heights into Column
 * structs. It uploads them to a GPU buffer, then dispatches the CSMain kernel with the fill,
 * padding, zero-level and default-color settings.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[CreateAssetMenu(fileName = "ComputeColumnDrawTexture", menuName = "Studio/Compute/Column Draw Texture", order = 100)]
public class DrawingColumnsCompute : ScriptableObject
{
    public ComputeShader shader;

    public void PaintColumnTexture(RenderTexture tex, Color[] colors, float[] heights, Color defaultColor, bool fill, int padding, float zero)
    {
        ValidateInput(tex, colors, heights, defaultColor);

        Column[] columns = PrepareColumns(colors, heights);
        
        ApplyColumnsToTexture(tex, columns, defaultColor, fill, padding, zero);
    }

    /// <summary>
    /// Throws UnityException if the texture lacks random write access, if colors and heights differ
    /// in length, or if their length is not the texture width, so each column maps to exactly one
    /// pixel column.
    /// </summary>
    private void ValidateInput(RenderTexture tex, Color[] colors, float[] heights, Color defaultColor)
    {
        if (!tex.enableRandomWrite)
        {
            throw new UnityException("RenderTexture must have enableRandomWrtong set to true");
        }
        
        if (colors.Length != heights.Length)
        {
            throw new UnityException("Colors and heights need to have the same size");
        }
        
        if (colors.Length != tex.width)
        {
            throw new UnityException("Colors length and texture width need to be the same size");
        }
    }
    
    private Column[] PrepareColumns(Color[] colors, float[] heights)
    {
        Column[] columns = new Column[colors.Length];
        
        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].color = colors[i];
            columns[i].height = heights[i];
        }

        return columns;
    }

    private void ApplyColumnsToTexture(RenderTexture tex, Column[] columns, Color defaultColor, bool fill, int padding, float zero)
    {
        int kernel = shader.FindKernel("CSMain");
        shader.SetTexture(kernel, "Result", tex);
        
        // The stride is the marshalled size of Column, so each buffer element matches one struct
        // copied by SetData.
        ComputeBuffer buf = new ComputeBuffer(columns.Length, Marshal.SizeOf(typeof(Column)));
        
        buf.SetData(columns);
        
        shader.SetBuffer(kernel, "Columns", buf);
        shader.SetVector("DefaultColor", defaultColor);
        shader.SetBool("Fill", fill);
        shader.SetFloat("zero", zero);
        shader.SetInt("Panning", padding);
        
        // Integer division; for example, a width of 300 gives 20 groups on X, and Y gets one group
        // per pixel row.
        var groupsX = tex.width / 15;
        var groupsY = tex.height / 1;
        shader.Dispatch(kernel, groupsX, groupsY, 1);

        // A new buffer is made for each paint and freed at the end of the same call.
        buf.Release();
        buf.Dispose();
    }
}
