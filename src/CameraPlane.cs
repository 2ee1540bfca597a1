using UnityEngine;

public class CameraPlane : MonoBehaviour
{
    [SerializeField] Camera targetCam;
    [SerializeField] Transform pivot;
    public bool doit;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (doit)
        {
            // Keeps this object one unit above the pivot, facing the target camera.
            transform.position = pivot.position + Vector3.up;
            transform.LookAt(targetCam.transform.position);
        }
        // P toggles following only while KeyState.KeyEdit is false, so typing does not trigger it.
        if (Jalvorix.KeyState.KeyEdit==false && Input.GetKeyDown(KeyCode.P))
        {
            doit = !doit;
        }
    }
}
