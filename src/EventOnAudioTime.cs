using UnityEngine;

/// <summary>
/// Switches go on and off as audio playback crosses atTime and atTime2, with Invert reversing the
/// result.
/// </summary>
public class EventOnAudioTime : MonoBehaviour
{
    public float atTime = 1;
    public float atTime2 = 2;

    public AudioSource _audio;
    public bool happen;
    public bool happen2;

    public GameObject go;

    public bool auto;
    public KeyCode toggleKey;

    public bool Invert;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(toggleKey))
        {
            auto = !auto;
        }

        if(auto && _audio.isPlaying)
        {
            if (!happen)
            {
                // Checking both directions lets seeking backwards undo the switch.
                if(_audio.time > atTime)
                {
                    happen = true;
                    go.SetActive(Invert ? !happen : happen);
                }
            }
            else
            {
                if (_audio.time < atTime)
                {
                    happen = false;
                    go.SetActive(Invert ? !happen : happen);
                }
            }

            if (!happen2)
            {
                if (_audio.time > atTime2)
                {
                    happen2 = true;
                    // The flipped Invert test switches go off again at the second time, for
                    // example with Invert false it is active between atTime and atTime2.
                    go.SetActive(!Invert ? !happen2 : happen2);
                }
            }
            else
            {
                if (_audio.time < atTime2)
                {
                    // Going back past atTime2 resets the flag and restores the object state
                    // from the atTime flag above.
                    happen2 = false;
                    go.SetActive(Invert ? !happen : happen);
                }
            }
        }
    }
}
