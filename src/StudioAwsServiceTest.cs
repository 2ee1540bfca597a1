using UnityEngine;

public class StudioAwsServiceTest : MonoBehaviour
{

    /// <summary>
    /// Local file path that the context-menu upload test sends.
    /// </summary>
    public string filepath;
    // Start is called before the first frame update
    void Start()
    {

    }

    [ContextMenu("Test get objects")]
    public void TestGetObjects()
    {
        GameObject.FindObjectOfType<StudioAwsService>().GetObjects((result) =>
        {
        });
    }

    [ContextMenu("Test upload file")]
    public void TestUploadFile()
    {
        // This calls the callback overload of PostObject, not the Task-returning one.
        GameObject.FindObjectOfType<StudioAwsService>().PostObject("", filepath, (result) =>
        {
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

}
