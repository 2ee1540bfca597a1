/*
 * Starts reading a BVH motion file: LoadFile checks that the path exists, that the first line is
 * exactly HIERARCHY and that the second begins with ROOT. It logs an error and returns at the
 * first check that fails, and nothing is parsed or kept once the checks pass.
 */
using System.IO;
using UnityEngine;

public class ReadBVHHierarchy : MonoBehaviour
{
    private void Start()
    {

    }
    private void Update()
    {

    }
    private struct BvhJoint
    {
        private float positionX, positionY, positionZ;
        private float rotationX, rotationY, rotationZ;
    }
    public void LoadFile(string path)
    {
        // Test if file exist
        if (!File.Exists(path))
        {
            Debug.LogError("File doesn't exist");
            return;
        }
        string[] bvhLines = File.ReadAllLines(path); // Or another method of readinf all rows from BVH file
        // The comparison is exact, so whitespace around HIERARCHY fails the check.
        if (bvhLines.Length == 0 || bvhLines[0] != "HIERARCHY")
        {
            Debug.LogError("Hierarchy not found");
            return;
        }
        if (bvhLines.Length < 2 || !bvhLines[1].StartsWith("ROOT"))
        {
            Debug.LogError("Root expected in second line");
            return;
        }
    }
}
