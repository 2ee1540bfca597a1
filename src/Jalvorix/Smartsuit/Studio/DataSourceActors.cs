/*
 * Holds wrapped actors, at most one per hub id when added through AddWrapped, and answers lookups
 * by hub id and whether any actor is still preprocessing.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Actors.Asset", menuName = "Studio/Sources/Actors data", order = 2)]
    public class DataSourceActors : StudioDataSource<SmartsuitStudioActorValuable>
    {
        /// <summary>
        /// Does nothing, so the actor list is left as it is on init.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Returns null when no actor has this hub id.
        /// </summary>
        public SmartsuitStudioActorValuable Find(string hubId)
        {
            foreach (var actor in Data)
            {
                if (actor.hubID == hubId)
                    return actor;
            }

            return null;
        }

        public void AddWrapped(SmartsuitStudioActor actor)
        {
            // Skips the add when an actor with the same hub id is already present, so repeated
            // adds of one actor keep a single entry.
            var first = _data.FirstOrDefault(d => d.hubID == actor.HubID);
            if (first == null)
            {
                Add(SmartsuitStudioActorValuable.Create(actor));
            }
        }

        public void RemoveWrapped(SmartsuitStudioActor actor)
        {
            // Removes the entry found by hub id, which need not be the same wrapper instance that
            // was added.
            var first = _data.FirstOrDefault(d => d.hubID == actor.HubID);
            if (first != null)
            {
                Remove(first);
            }
        }

        /// <summary>
        /// Returns true as soon as one actor's filtered actor is preprocessing, and false for an
        /// empty list.
        /// </summary>
        public bool AreActorsCurrentlyProcessing()
        {
            foreach (var actor in Data)
            {
                if (actor.Actor.filteredActor.Preprocessing)
                    return true;
            }

            return false;
        }
    }
}
