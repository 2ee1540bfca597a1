/*
 * Component with one field of each of several reference types, all set through the inspector.
 */
using UnityEngine;

public class TestReferences : MonoBehaviour
{
    public ColorReference color;
    public IntReference integer;
    public FloatReference floater;
    public BoolReference boolean;
    public UIntReference uinter;
    public NetworkConfigReference netConfig;
    public ProjectFileReference projectFile;
}
