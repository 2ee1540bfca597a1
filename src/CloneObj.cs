/*
 * Creates a CloneExporter at 100 fps on Start, logs the time each frame, and on destroy writes an
 * FBX named after the GameObject before releasing the native exporter.
 */
using UnityEngine;

public class CloneObj : MonoBehaviour
{
    private CloneExporter exporter;

    private bool cloned;

    void Start()
    {
        exporter = new CloneExporter(100.0);
    }

    void Update()
    {
        if (!cloned)
        {
            cloned = true;
        }
        Debug.Log("Adding key!" + Time.time);
    }

    void OnDestroy()
    {
        if (exporter != null)
        {
            exporter.ExportFBX(name, CloneExporter.FBXFileVersion.FBX201400.ToString(), false, false, false, 30, (int) CloneExporter.FBXFileFormat.Default);
            // Release only after exporting, because the export call still uses the native
            // instance.
            exporter.Destroy();
        }
    }
}
