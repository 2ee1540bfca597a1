/*
 * An actor list tagged with an ActorType, playback by default, whose RequireInitialize reports
 * false; all other behaviour comes from DataSourceActors.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "PlaybackActors.Asset", menuName = "Studio/Sources/Playback Actors data", order = 2)]
    public class DataSourcePlaybackActors : DataSourceActors
    {
        public enum ActorType
        {
            PLAYBACK,
            LIVE
        }

        public ActorType actorType = ActorType.PLAYBACK;

        protected override bool RequireInitialize => false;
    }
}
