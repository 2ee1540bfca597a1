/*
 * Asset holding a serialized RecInfoVariable for the loaded recording and a parameterless
 * LoadRecording entry point.
 */
using UnityEngine;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "RecordingFunctions.asset", menuName = "Studio/Backend/Recording")]
    public class RecordingFunctions : ScriptableObject
    {
        [SerializeField] private RecInfoVariable loadedRecording;

        public void LoadRecording()
        {
        }
    }
}
