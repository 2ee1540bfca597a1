/*
 * Builds the parent-child hierarchy for playback data: bins hold actors, faces and gloves, while
 * actors and props take their matching tracker as a child. CreateHierarchy chooses between two
 * paths. When playback bins exist, each item is attached to the existing bin whose uid matches it.
 * Otherwise one non-live bin is generated per actor from that actor's dimensions. Start clears the
 * bins once, and UnloadAll clears faces, gloves and bins.
 */
using Jalvorix.Smartsuit;
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Studio.Scripts.Bin
{
    public class PlaybackHierarchyManager : MonoBehaviour
    {
        [SerializeField] private DataSourceActors _playbackActors;
        [SerializeField] private DataSourceVr _playbackTrackers;
        [SerializeField] private DataSourceBin _playbackBins;
        [SerializeField] private FaceDataSource _playbackFaces;
        [SerializeField] private DataSourceSmartGloves _playbackGloves;
        [SerializeField] private DataSourceProp _playbackProps;

        void Start()
        {
            _playbackBins.Clear();
        }
        
        public void CreateHierarchy(RecInfo rec)
        {
            // With no bins, the matching in CreateNewHierarchy would find no parent, so bins are
            // generated from the actors instead.
            if (_playbackBins.Count == 0)
            {
                CreateFallbackHierarchy();
                return;
            }

            CreateNewHierarchy(rec);
        }

        void CreateNewHierarchy(RecInfo rec)
        {
            foreach (var actor in _playbackActors) 
            {
                // The actor goes into the bin whose ElementUid equals the parentConnection
                // recorded for its hubID; if no bin matches, the actor is left without a bin.
                var info = rec.GetInfo(actor.hubID, false);
                _playbackBins.DataList.FirstOrDefault(b => b.ElementUid == info.parentConnection)?.AddChild(actor);

                // Only the first tracker whose connectionId equals the actor's hubID is attached.
                var tracker = _playbackTrackers.DataList.FirstOrDefault(t => t.connectionId == actor.hubID);
                if (tracker != null)
                {
                    actor.AddChild(tracker);
                }
            }
            
            foreach (var face in _playbackFaces)
            {
                // Faces are matched to bins by their connectionId rather than through the
                // recording info.
                _playbackBins.DataList.FirstOrDefault(b => b.ElementUid == face.connectionId)?.AddChild(face);
            }

            foreach (var gloves in _playbackGloves)
            {
                // all gloves go into the first bin
                _playbackBins.DataList[0]?.AddChild(gloves);
            }
            
            foreach (var prop in _playbackProps)
            {
                // Props match trackers on their own ElementUid instead of a hub id.
                var tracker = _playbackTrackers.DataList.FirstOrDefault(t => t.connectionId == prop.ElementUid);
                if (tracker != null)
                {
                    prop.AddChild(tracker);
                }
            }
        }
        
        void CreateFallbackHierarchy()
        {
            // Only the generated bins should remain, one per actor.
            _playbackBins.Clear();

            foreach (var actor in _playbackActors)
            {
                actor.ClearChildren(); // remove all children, we set a bin as new parent

                // A fresh UUID gives each generated bin its own identity, and the actor's
                // dimensions become the bin's body.
                var model = new BodyModel();
                model.GenerateNewUUID();
                model.body = actor.Actor.dimensions;
                var bin = new Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin(model);
                bin.IsLive = false;
                _playbackBins.Add(bin);

                var tracker = _playbackTrackers.DataList.FirstOrDefault(t => t.connectionId == actor.hubID);
                if (tracker != null)
                {
                    actor.AddChild(tracker);
                }
                
                // The actor joins the bin after its tracker is attached, so the bin receives the
                // actor together with that tracker.
                bin.AddChild(actor);
            }
            
            foreach (var prop in _playbackProps)
            {
                var tracker = _playbackTrackers.DataList.FirstOrDefault(t => t.connectionId == prop.ElementUid);
                if (tracker != null)
                {
                    prop.AddChild(tracker);
                }
            }
        }
        
        public void UnloadAll()
        {
            _playbackFaces.Clear();
            _playbackGloves.Clear();
            _playbackBins.Clear();
        }
    }
}
