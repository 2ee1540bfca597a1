/*
 * Mirrors the camera's position below y = 0 every frame, including in the editor: y 2 becomes -2.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class cameraReflection : MonoBehaviour
{
    public Transform camera;
     
    // Update is called once per frame
    void Update()
    {
        if (camera == null) { return; }
        Vector3 camPos = camera.position;
        camPos.y *= -1.0f;
        transform.position = camPos;
    }
}
