/*
 * A lazily created singleton AudioSource that survives scene loads and is driven through static
 * methods. StartSound plays a clip at full volume. StopSound only raises a flag, and Update then
 * fades the volume out by one unit per second before stopping playback.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class globalAudio : MonoBehaviour
{

    public static globalAudio Instance;
    static bool stopme = false;
    /// <summary>
    /// On first use it spawns the object. AddComponent runs Awake at once, which sets Instance, and
    /// the getter reports whether a usable AudioSource exists.
    /// </summary>
    static bool init
    {
        get
        {
            if (Instance == null)
            {
                GameObject spawn = new GameObject("GlobalAudioSpawn");
                spawn.AddComponent<AudioSource>().loop = false;
                spawn.AddComponent<globalAudio>();
            }
            return Instance != null && Instance.GetComponent<AudioSource>() != null;
        }
    }

    void Awake()
    {
        // Only the first instance is kept; any later one destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
        else Destroy(gameObject);
    }


    public static void StartSound(AudioClip clip)
    {
        if (!init) return;
        // A null clip is treated as a request to fade out.
        if (clip == null)
        {
            StopSound();
            return;
        }
        // Clears any pending fade and restores full volume, so a clip started after a fade is not
        // silent.
        stopme = false;
        Instance.GetComponent<AudioSource>().volume = 1;
        Instance.GetComponent<AudioSource>().clip = clip;
        Instance.GetComponent<AudioSource>().Play();
    }
    public static void StopSound()
    {
        if (!init) return;

        stopme = true;
    }
    public static bool isPlaying()
    {
        return init ? Instance.GetComponent<AudioSource>().isPlaying : false;
    }
    void Update()
    {
        if (stopme && Instance.GetComponent<AudioSource>())
        {
            // Starting from volume 1, the fade reaches 0 and stops the source after about one
            // second.
            Instance.GetComponent<AudioSource>().volume = Mathf.Clamp01(Instance.GetComponent<AudioSource>().volume - Time.deltaTime);
            if (Instance.GetComponent<AudioSource>().volume == 0)
            {
                stopme = false;
                Instance.GetComponent<AudioSource>().Stop();
            }
        }
    }
}
