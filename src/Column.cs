using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// One column of the column-drawing compute shader; laid out as the shader reads it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Column
{
    public Vector4 color;
    public float height;
}
