/*
 * Builds one diagnostics profile per actor from the live and playback actor sources, then attaches
 * each glove to the profile whose bin parents it. Init subscribes to the bin, live actor and live
 * glove sources. A bin change only refreshes the tracked bin list and hooks each new bin's
 * children-change event, and that event triggers a full rebuild through UpdateSource. Every
 * rebuild discards all existing profiles first, so profiles are never edited in place.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using Sirenix.OdinInspector;
using UnityEngine;
using Bin = Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    [CreateAssetMenu(order = 100, fileName = "DiagnosticsProfileDataSource.asset", menuName = "Studio/Sources/DiagnosticsProfileDataSource")]
    public class DiagnosticsProfileDataSource : StudioDataSource<DiagnosticsProfile>
    {
        [SerializeField] private DataSourceBin liveBins;
        [SerializeField] private DataSourceBin playbackBins;
        [SerializeField] private DataSourceActors liveActors;
        [SerializeField] private DataSourceActors playbackActors;
        [SerializeField] private DataSourceSmartGloves liveGloves;
        [SerializeField] private DataSourceSmartGloves playbackGloves;
        /// <summary>
        /// Bins whose children-change event is already hooked; membership here keeps each bin from
        /// being hooked twice.
        /// </summary>
        private readonly List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> bins = new();

        public override void Init()
        {
            // Each call adds the handlers again, so calling Init twice makes every event run its
            // handler twice.
            liveBins.OnDataChange += OnBinsUpdated;
            playbackBins.OnDataChange += OnBinsUpdated;
            liveActors.OnDataChange += UpdateSource;
            liveGloves.OnDataChange += UpdateSource;
        }

        private void OnBinsUpdated()
        {
            // Merges live and playback bins into one snapshot that both passes below compare
            // against.
            var allBins = new List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>(liveBins.Data);
            allBins.AddRange(playbackBins.Data);
            for (int i = 0; i < allBins.Count; i++)
            {
                // A bin already tracked, or listed by both sources, is hooked only on its first
                // appearance.
                if (!bins.Contains(allBins[i]))
                {
                    bins.Add(allBins[i]);
                    allBins[i].onChildrenChange += DiagnosticsProfileDataSource_onChildrenChange;
                }
            }

            // Iterates over a copy because bins is modified inside the loop, and removing from the
            // list being enumerated would throw.
            foreach (var b in new List<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>(bins))
            {
                if (!allBins.Contains(b))
                {
                    bins.Remove(b);
                }
            }
        }

        private void DiagnosticsProfileDataSource_onChildrenChange(object sender, System.EventArgs e)
        {
            UpdateSource();
        }

        [Button("Update Components")]
        public void UpdateSource()
        {
            // Starting empty lets profiles for actors or gloves that have gone away disappear.
            Clear();
            //Actors
            var actors = GetAllActors();
            foreach (var actor in actors)
            {
                DiagnosticsProfile profile = new DiagnosticsProfile();
                profile.actor = actor;
                // The bin is null when the actor's parent is not a Bin, and such a profile is
                // still added.
                profile.bin = actor.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
                Add(profile);
            }

            //Gloves
            var gloves = GetAllGloves();
            foreach (var glove in gloves)
            {
                var b = glove.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
                // A glove joins the profile with the same bin; for example, an actor in bin B and
                // a left glove in B share one profile. A glove whose bin has no actor gets a new
                // actor-less profile, and a glove with no Bin parent joins the first profile whose
                // bin is also null.
                var profile = FindProfile(b);
                if (profile == null)
                {
                    profile = new DiagnosticsProfile();
                    profile.bin = b;
                    Add(profile);
                }

                // A second glove of the same side in the same bin overwrites the first one.
                if (glove.Left)
                {
                    profile.gloveLeft = glove;
                }
                else
                {
                    profile.gloveRight = glove;
                }
            }
        }

        /// <summary>
        /// Linear search returning the first profile whose bin equals the argument, or null when
        /// none does.
        /// </summary>
        public DiagnosticsProfile FindProfile(global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin bin)
        {
            foreach (var profile in Data)
            {
                if (profile.bin == bin)
                {
                    return profile;
                }
            }

            return null;
        }

        public DiagnosticsProfile FindProfile(SmartsuitStudioActorValuable actor)
        {
            foreach (var profile in Data)
            {
                if (profile.actor == actor)
                {
                    return profile;
                }
            }

            return null;
        }

        public DiagnosticsProfile FindProfile(global::Jalvorix.Smartsuit.Studio.SmartGloves smartGloves)
        {
            foreach (var profile in Data)
            {
                // Matches a glove in either hand slot.
                if (profile.gloveLeft == smartGloves || profile.gloveRight == smartGloves)
                {
                    return profile;
                }
            }

            return null;
        }

        /// <summary>
        /// Live entries come before playback entries, so profiles are built in that order.
        /// </summary>
        private List<SmartsuitStudioActorValuable> GetAllActors()
        {
            var actors = new List<SmartsuitStudioActorValuable>();
            actors.AddRange(liveActors.Data);
            actors.AddRange(playbackActors.Data);
            return actors;
        }

        private List<global::Jalvorix.Smartsuit.Studio.SmartGloves> GetAllGloves()
        {
            var gloves = new List<global::Jalvorix.Smartsuit.Studio.SmartGloves>();
            gloves.AddRange(liveGloves.Data);
            gloves.AddRange(playbackGloves.Data);
            return gloves;
        }
    }
}
