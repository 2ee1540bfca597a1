/*
 * Builds a grid of Ressolution points spread over bound and fills it with small random vectors,
 * then draws each vector as a debug ray from its point every frame. Vectors are stored flat, with
 * x varying fastest, then y, then z. singlePosition and pOut convert between flat index and grid
 * coordinates, and VectorPosition maps coordinates to world space.
 */
using UnityEngine;

public class VectorField : MonoBehaviour
{
    public Bounds bound;

    public Vector3 Ressolution;

    public Vector3[] vectors;

    private int size_x;

    private int size_y;

    private int size_z;

    private int xyplane;

    public Vector3[,,] field;

    private void Start()
    {
        // Each resolution component is rounded to a whole count, so 4.6 gives 5.
        size_x = Mathf.RoundToInt(Ressolution.x);
        size_y = Mathf.RoundToInt(Ressolution.y);
        size_z = Mathf.RoundToInt(Ressolution.z);
        vectors = new Vector3[size_x * size_y * size_z];
        field = new Vector3[size_x, size_y, size_z];
        xyplane = size_x * size_y;
        // Each vector is a random unit direction scaled to length 0.1.
        for (var i = 0; i < vectors.Length; i++) vectors[i] = Random.onUnitSphere * 0.1f;
    }

    private Vector3 sample(Vector3 position)
    {
        var max = bound.max;
        var min = bound.min;
        Debug.DrawLine(min, max, Color.red);
        return Vector3.zero;
    }

    private Vector3 VectorPosition(int x, int y, int z)
    {
        var max = bound.max;
        var min = bound.min;
        return new Vector3(
            Mathf.Lerp(min.x, max.x, Mathf.InverseLerp(0f, size_x - 1, x)),
            Mathf.Lerp(min.y, max.y, Mathf.InverseLerp(0f, size_y - 1, y)),
            Mathf.Lerp(min.z, max.z, Mathf.InverseLerp(0f, size_z - 1, z)));
    }

    private int singlePosition(int x, int y, int z)
    {
        // With size_x 4 and size_y 3, the point (1,2,1) gives 1*12 + 2*4 + 1 = 21.
        return z * xyplane + y * size_x + x;
    }

    private void pOut(int index, out int x, out int y, out int z)
    {
        // Reverses singlePosition: 21 gives z 1, y 2, x 1. The guards return 0 for an empty grid
        // instead of dividing by zero.
        z = xyplane != 0 ? index / xyplane : 0;
        y = size_x != 0 && xyplane != 0 ? index % xyplane / size_x : 0;
        x = size_x != 0 ? index % size_x : 0;
    }

    private void Update()
    {
        // The loops run z outermost and x innermost, so indices are visited in flat order.
        for (var i = 0; i < size_z; i++)
        for (var j = 0; j < size_y; j++)
        for (var k = 0; k < size_x; k++)
        {
            var index = singlePosition(k, j, i);
            Debug.DrawRay(VectorPosition(k, j, i), vectors[index]);
        }
    }

    private void SaveField()
    {
    }

    private void LoadField()
    {
    }
}
