/*
 * An asset that gathers the live and playback data sources for six kinds of input: actors, props,
 * VR, faces, gloves and glove dummy bodies, so other code reaches them through one reference. The
 * sources are assigned in the inspector and exposed read-only. The visibility overrides, times and
 * forward flags are state that callers read and set at runtime.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data
{
    [CreateAssetMenu(order = 100, fileName = "InputData.asset", menuName = "Studio/Input Data")]
    public class StudioInputData : ScriptableObject
    {
        /// <summary>
        /// Each kind comes as a live and playback pair. A field left unassigned makes its getter
        /// compare equal to null.
        /// </summary>
        [SerializeField] private DataSourceActors _liveActors;
        [SerializeField] private DataSourceActors _playbackActors;

        [SerializeField] private DataSourceProp _liveProps;
        [SerializeField] private DataSourceProp _playbackProps;

        [SerializeField] private DataSourceVr _liveVr;
        [SerializeField] private DataSourceVr _playbackVr;

        [SerializeField] private FaceDataSource _liveFaces;
        [SerializeField] private FaceDataSource _playbackFaces;

        [SerializeField] private DataSourceSmartGloves _liveGloves;
        [SerializeField] private DataSourceSmartGloves _playbackGloves;

        [SerializeField] private DataSourceSmartGlovesDummyBody _liveDummyBodies;
        [SerializeField] private DataSourceSmartGlovesDummyBody _playbackDummyBodies;

        /// <summary>
        /// These are public fields, so code can swap the IntVariable references as well as read
        /// them.
        /// </summary>
        public IntVariable LiveVisibilityGlobalOverride;
        public IntVariable PlaybackVisibilityGlobalOverride;

        /// <summary>
        /// Unity does not serialize auto-properties, so these values are not saved with the asset
        /// and start at their defaults.
        /// </summary>
        public float LiveTime { get; set; }
        public float PlaybackTime { get; set; }

        public bool ForwardLive { get; set; }

        public bool ForwardPlayback { get; set; }

        public DataSourceActors LiveActors => _liveActors;

        public DataSourceActors PlaybackActors => _playbackActors;

        public DataSourceProp LiveProps => _liveProps;

        public DataSourceProp PlaybackProps => _playbackProps;

        public DataSourceVr LiveVr => _liveVr;

        public DataSourceVr PlaybackVr => _playbackVr;

        public FaceDataSource LiveFaces => _liveFaces;

        public FaceDataSource PlaybackFaces => _playbackFaces;

        public DataSourceSmartGloves LiveGloves => _liveGloves;

        public DataSourceSmartGloves PlaybackGloves => _playbackGloves;

        public DataSourceSmartGlovesDummyBody LiveDummyBodies => _liveDummyBodies;

        public DataSourceSmartGlovesDummyBody PlaybackDummyBodies => _playbackDummyBodies;
    }
}
