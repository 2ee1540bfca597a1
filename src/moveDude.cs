using UnityEngine;

/// <summary>
/// Moves between pos1 and pos2. The key flips the direction, and t runs from 0 to 1 at speed per
/// second.
/// </summary>
public class moveDude : MonoBehaviour
{

    public Transform pos1;
    public Transform pos2;

    public float speed;

    public bool go;

    float t;

    public KeyCode toggler;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(toggler))
        {
            go = !go;
        }
        // Clamping keeps t still at each end, so a toggle always reverses from the current spot.
        t = Mathf.Clamp01(t + (go ? 1 : -1) * Time.deltaTime * speed);
        transform.position = Vector3.Lerp(pos1.position, pos2.position, t);
    }
}
