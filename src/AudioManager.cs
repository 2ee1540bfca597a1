/*
 * Plays one-shot interface sounds through the required AudioSource, with its volume following the
 * studio audio setting. Awake stores the instance in the static I, and the static hub helpers need
 * it to have run first.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : StudioBehavior
{
    public static AudioManager I;

    AudioSource source;

    public bool Muted;

    public AudioClip hubConnected;
    public AudioClip hubDisconnected;
    public AudioClip recordingStarted;
    public AudioClip recordingStopped;

    void Awake()
    {
        I = this;

        source = this.GetComponentPerformance<AudioSource>();

        // The setting is read as an int, so the volume is always a whole number: 0 silences every
        // clip and 1 plays at full level.
        source.volume = GetSetting<int>(SolutionSettingsManager.Setting.studio_bool_audio);
    }

    protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
    {
        if (setting == SolutionSettingsManager.Setting.studio_bool_audio)
        {
            source.volume = (int) value;
        }
    }

    public void PlayClip(AudioClip clip)
    {
        // Muted skips playback without changing the volume or the stored setting.
        if (Muted)
            return;

        source.PlayOneShot(clip);
    }


    public static void PlayHubConnected()
    {
        I.PlayClip(I.hubConnected);
    }

    public static void PlayHubDisconnected()
    {
        I.PlayClip(I.hubDisconnected);
    }

    public void PlayRecordingStarted()
    {
        PlayClip(recordingStarted);
    }

    public void PlayRecordingStopped()
    {
        PlayClip(recordingStopped);
    }
}
