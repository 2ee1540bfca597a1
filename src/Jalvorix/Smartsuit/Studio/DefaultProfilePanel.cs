/*
 * Prompts for the wearer of a live suit whose avatar has no valid profile name. Each frame, Update
 * drops dead actors from the skip list, picks the first actor still in need, writes its hub name
 * into the heading and moves the panel next to that actor's live diagnostics panel, to screen
 * centre, or off-screen when nobody needs help. Refresh rebuilds clickable heads for the current
 * project's default profiles; clicking one applies that profile's body to whichever actor is in
 * need at that moment. Skipping an actor or opening its profile selector puts it on the skip list,
 * so the prompt moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class DefaultProfilePanel : MonoBehaviour
    {
        public SolutionReference currentSolution;
        public ProjectFileReference currentProjectFile;

        public Transform profileContainer;
        private List<ProfileHead> heads = new List<ProfileHead>();

        public ProfileHead profileHead;

        public Text otherProfile;
        public Text heading;

        public float distFromTarget = -10;
        public float vDistFromTarget = 5;

        public string selectProfileTxt = "Select profile";
        public string otherProfileTxt = "Someone else";

        public Vector2 bigDimensions;
        public Vector2 smallDimensions;

        /// <summary>
        /// Actors the user dismissed; Update prunes them once they are no longer alive.
        /// </summary>
        private List<SmartsuitStudioActor> skippedActors = new List<SmartsuitStudioActor>();

        public int profileSize = 32;

        /// <summary>
        /// Used by TestProfileName, which checks only the first character against this set.
        /// </summary>
        public static string VALID_PROFILE_CHARACTERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_";

        public bool TestProfileName(string profileName)
        {
            // "_walk" and "Anna" pass, while "" and "-x" fail; characters after the first are not
            // checked.
            if (profileName.Length == 0 || !VALID_PROFILE_CHARACTERS.Contains(profileName[0].ToString()))
            {
                return false;
            }

            return true;
        }

        // returns the first live actor with sensors on whose profile name isn't valid
        SmartsuitStudioActor ActorInNeed
        {
            // Evaluated anew on each access, so callers get whichever actor qualifies at that
            // moment. An actor whose initialization was stamped at 10 s is first considered after
            // 12 s.
            get
            {
                foreach (var actor in ActorsManager.I.liveActors)
                {
                    if (skippedActors.Contains(actor) == false && // not been skipped
                        actor.TTL > 0f && // has sensors on
                        !actor.initializationState.Initializing && // not currently initializing
                        Time.time - actor.initializationState.timestamp > 2f) // been long enough since last Init (give the system time to settle)
                    {
                        // doesn't have a valid profile name
                        if (TestProfileName(actor.GetComponentInChildrenPerformance<ScaleAvatar>().AvatarBody.ProfileName) == false)
                        {
                            // flag up
                            return actor;
                        }
                    }
                }

                // everyone checks out ok
                return null;
            }
        }

        public void OnSaveProjectFile(NorreNix.Solution solution, ProjectFile file)
        {
            // Only a save of the currently selected solution rebuilds the heads; with no current
            // solution, saves are ignored.
            if (currentSolution.Value != null)
            {
                if (solution.path == currentSolution.Value.path)
                {
                    Refresh();
                }
            }
        }

        public void OnSelectSolution(NorreNix.Solution solution)
        {
            Refresh();
        }

        void Refresh()
        {
            // Old heads are destroyed first, so repeated refreshes don't stack duplicates.
            foreach (var head in heads)
            {
                UnityEngine.Object.Destroy(head.gameObject);
            }
            heads.Clear();

            foreach (var m in currentProjectFile.Value.defaultProfileNames)
            {
                // UUIDs with no stored profile are skipped and produce no head.
                var profile = StoreWarehouse.Get<StoreBodyModel>().GetProfileByUUID(m);
                if (profile != null)
                {
                    var h = Instantiate(profileHead);
                    h.Init(profile, false);
                    h.SetSizeAndText(new Vector2(profileSize, profileSize), 1, 11);
                    h.OverrideOnClick(clicked =>
                    {
                        // ActorInNeed is read at click time, not when the head was built.
                        ActorInNeed.ApplyBodyDimensions(clicked.profile.body, body =>
                        {
                            Debug.Log("Suit assigned successfully");
                        }, () =>
                        {
                            Debug.LogError("Failed to apply dimensions to  body in need.");
                        });
                    });
                    h.transform.SetParent(profileContainer);
                    h.GetComponentPerformance<RectTransform>().sizeDelta = new Vector2(profileSize, profileSize);
                    heads.Add(h);
                }
            }

            // With no default profiles, the panel shrinks to smallDimensions and asks for a
            // profile; otherwise it grows to bigDimensions and offers otherProfileTxt beside the
            // heads.
            otherProfile.text = (heads.Count == 0) ? selectProfileTxt : otherProfileTxt;

            this.GetComponentPerformance<RectTransform>().sizeDelta = (heads.Count == 0) ? smallDimensions : bigDimensions;
        }

        public void setBody(Body body)
        {
            BodyModel m = new BodyModel();
            m.body = body;

            // Writes the body straight into the avatar model of the current actor in need and
            // refreshes the avatar.
            var a = ActorInNeed.GetComponentPerformance<ScaleAvatar>();
            a.AvatarBodyModel.body = body;
            a.Refresh();
        }

        void Update()
        {
            // Dead actors are gathered first and removed afterwards, since removing from
            // skippedActors inside its own foreach would throw.
            List<SmartsuitStudioActor> skipped = new List<SmartsuitStudioActor>();
            foreach (var skip in skippedActors)
            {
                if (skip.actorAlive == false)
                {
                    skipped.Add(skip);
                }
            }
            foreach (var del in skipped)
            {
                skippedActors.Remove(del);
            }

            SmartsuitStudioActor actor = ActorInNeed;
            if (actor != null)
            {
                string id = actor.HubID;
                // Control characters are stripped from the hub ID; if nothing is left, the heading
                // leaves out the name.
                string hubName = new string(id.Where(c => char.IsControl(c) == false).ToArraySlow());

                heading.text = string.IsNullOrEmpty(hubName)
                    ? "Smartsuit is using the default profile. Who is in this Smartsuit?"
                    : $"Smartsuit {hubName} is using the default profile. Who is in this Smartsuit?";

                DiagnosticsPanel dp = DiagnosticsPanel.GetLivePanel(actor);
                if (dp)
                {
                    // With the defaults of -10 and 5, the panel sits 10 units to the right of and
                    // 5 below the diagnostics panel.
                    transform.position = dp.transform.position + new Vector3(-distFromTarget, -vDistFromTarget, 0);
                }
                else
                {
                    // Screen centre, for example (960, 540) on a 1920×1080 screen.
                    transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                }
            }
            else
            {
                // Parks the panel far off-screen rather than disabling it, so Update keeps running
                // and can bring it back.
                transform.position = new Vector3(-1000, -1000, 0);
            }            
        }

        public void SkipActor()
        {
            // The next Update then moves on to the next actor in need, if there is one.
            this.skippedActors.Add(ActorInNeed);
        }

        public void OpenBodyDimensionPanel()
        {
            var actor = ActorInNeed;
            // Uses the actor's live diagnostics panel when there is one. The actor is then skipped
            // so the prompt does not come back for it.
            DiagnosticsPanel dp = DiagnosticsPanel.GetLivePanel(actor);
            if (dp)
            {
                dp.ShowProfileSelector();
            }

            this.skippedActors.Add(ActorInNeed);
        }
    }
}
