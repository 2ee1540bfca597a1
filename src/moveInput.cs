/*
 * Moves this object by keyboard, mouse drag, noise and a sine wobble, all ignored while
 * Jalvorix.KeyState.KeyEdit is true, with an on-screen panel to tune speed, noise and wave. Keys
 * move the object along its own axes at speed units per second, and reset returns it to where
 * Start found it. A held drag sets the position outright, so it overrides the key movement of that
 * frame.
 */
using UnityEngine;

public class moveInput : MonoBehaviour
{
    public float speed = 1;

    public float wavelength = 1;
    public float wavetime = 1;

    public float noisesize = 1;

    public KeyCode reset;

    public KeyCode left;
    public KeyCode right;

    public KeyCode forward;
    public KeyCode back;

    public KeyCode up;
    public KeyCode down;

    public KeyCode mousekey;

    public KeyCode doNoise;
    public KeyCode doWave;

    Vector3 start;

    Vector3 curstart;
    Vector3 posstart;

    bool cur;

    // Start is called before the first frame update
    void Start()
    {
        start = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(reset))
        {
            transform.position = start;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(left))
        {
            transform.position = transform.position + -transform.right * Time.deltaTime * speed;
        }
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(right))
        {
            transform.position = transform.position + transform.right * Time.deltaTime * speed;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(up))
        {
            transform.position = transform.position + transform.up * Time.deltaTime * speed;
        }
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(down))
        {
            transform.position = transform.position + -transform.up * Time.deltaTime * speed;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(forward))
        {
            transform.position = transform.position + transform.forward * Time.deltaTime * speed;
        }
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(back))
        {
            transform.position = transform.position + -transform.forward * Time.deltaTime * speed;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(mousekey))
        {
            // The first frame the key is held records the mouse and object positions, and later
            // frames move relative to them.
            if (!cur)
            {
                curstart = Input.mousePosition;
                posstart = transform.position;
            }
            // Screen pixels map to 0.1 world units along world x and y: dragging 50 pixels up
            // moves the object 5 units up, and dragging right moves it left because x is not
            // negated.
            Vector3 delt = curstart - Input.mousePosition;
            // When StudioInput.SpecialControl() returns true, vertical drag is ignored and only x
            // changes.
            if (Jalvorix.KeyState.KeyEdit == false && StudioInput.SpecialControl())
            {
                delt.y = 0;
            }
            else
            {
                delt.y = -delt.y;
            }
            transform.position = posstart + delt * 0.1f;
            cur = true;
        }
        else
        {
            cur = false;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(doNoise))
        {
            transform.position = transform.position + Random.insideUnitSphere * noisesize;
        }

        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKey(doWave))
        {
            // The sine term is added every frame rather than set as an offset, so wavelength acts
            // as a per-frame step and wavetime sets how fast it swings.
            transform.position = transform.position + transform.right * Mathf.Sin(Time.time*wavetime) * wavelength;
        }
    }

    /// <summary>
    /// The sliders write back into the fields on each GUI pass, inside a 200 by 500 area at the
    /// top-left; the unlabelled last slider sets wavetime.
    /// </summary>
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10,10,200,500));

        GUILayout.Label("Speed");
        speed = GUILayout.HorizontalSlider(speed, 0.01f, 5f);

        GUILayout.Label("Noise " + doNoise.ToString());
        noisesize = GUILayout.HorizontalSlider(noisesize, 0.01f, 0.5f);

        GUILayout.Label("Wave " + doWave.ToString());
        wavelength = GUILayout.HorizontalSlider(wavelength, 0.01f, 1f);
        wavetime = GUILayout.HorizontalSlider(wavetime, 1f, 50f);

        GUILayout.EndArea (); 
    }
}
