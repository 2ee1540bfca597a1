/*
 * Loads a recording file from a configured path into playback, optionally on start. It also
 * exposes play, pause and stop commands in the component's context menu.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class RawPlaybackLoader : MonoBehaviour
{
    // These are prefab settings

    public StringReference selectedDirectory;
    public SmartsuitStudioActor actor;
    public string pathToFile = "";
    public bool loadPlaybackOnStart = false;


    /// <summary>
    /// Guards LoadFile so it runs at most once per component.
    /// </summary>
    bool loaded = false;

    // Start is called before the first frame update
    void Start()
    {
        if (!actor)
        {
            // Falls back to the first actor in the scene when none is assigned.
            actor = FindObjectOfType<SmartsuitStudioActor>();
        }

        if (loadPlaybackOnStart)
        {
            LoadFile();
        }
    }
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, which auto-assigns an
    /// actor.
    /// </summary>
    void Reset()
    {
        actor = FindObjectOfType<SmartsuitStudioActor>();
    }


    /// <summary>
    /// This attribute applies to LoadFile below; the blank lines in between don't change that.
    /// </summary>
    [ContextMenu("Load playback")]


    public void LoadFile()
    {
        if (loaded)
        {
            Debug.LogError("File already loaded... ps: this doesn't mean the file is loaded successfully");
            return;
        }

        // Set before the existence and load checks, so any later call returns early even when this
        // attempt failed.
        loaded = true;

        // stopping
        if (RawPlayback.PlayingS)
        {
            RawPlayback.StopS();
        }

        // Set before the file checks, so it stays changed even if loading bails out.
        actor.autoSelect = true;

        // running the checks to see if loaded
        if (!System.IO.File.Exists(pathToFile))
        {
            Debug.LogError("File doesn't exist");
            return;
        }

        RecInfo rec = RecInfo.Load(pathToFile);

        // Load can return null, and that case is logged and stops here, before playback or the
        // directory are touched.
        if (rec == null)
        {
            Debug.LogError("Failed to load the file");
            return;
        }

        RawPlayback.LoadPlayback(rec, true);

        // setting variable
        selectedDirectory.Value = Jalvorix.CrossPlatform.ParentFolderWithFix(pathToFile);
    }

    [ContextMenu("Play")]
    public void Play()
    {
        RawPlayback.PlayS();
    }

    [ContextMenu("Pause")]
    public void Pause()
    {
        RawPlayback.PauseS();
    }

    [ContextMenu("Stop")]
    public void Stop()
    {
        RawPlayback.StopS();
    }
}
