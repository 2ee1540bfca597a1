using UnityEngine;

public class DrawLineTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Drawn only in the Scene view for one frame, so it is redrawn every Update.
        Debug.DrawLine(Vector3.zero, Vector3.one, Color.blue);
    }
}
