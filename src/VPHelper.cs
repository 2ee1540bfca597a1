/*
 * Holds the live and playback VR data sources and exposes the most recently awakened instance
 * through I, so PropExtensions can pick one by the live flag.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class VPHelper : MonoBehaviour
{
    [SerializeField]
    DataSourceVr liveVrData;
    [SerializeField]
    DataSourceVr playbackVrData;

    public DataSourceVr GetVrData(bool live)
    {
        return live ? liveVrData: playbackVrData;
    }
    
    public static VPHelper I { get; private set; }

    void Awake()
    {
        I = this;
    }
}
