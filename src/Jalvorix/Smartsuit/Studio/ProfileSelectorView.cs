/*
 * Builds one head widget per body profile inside a container and keeps the add profile button as
 * the last child. New profiles arrive through OnNewProfile, and AddProfile opens the dimensions
 * panel with no profile so a new one can be created.
 */
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProfileSelectorView : StudioBehavior
    {
        public DataSourceBodyProfiles profiles;
        
        public ProfileHead prefab;
        public Transform container;
        public Transform addProfileButton;



        private void Start()
        {
            // Base start runs before the heads are built from every profile in the data source.
            base.Start();

            foreach (BodyModel bodyModel in profiles)
            {
                CreateHead(bodyModel);
            }
        }

        public void OnNewProfile(BodyModel profile)
        {
            CreateHead(profile);
        }

        private void CreateHead(BodyModel profile)
        {
            // Taking the add button out and putting it back after the new head makes Unity append
            // it as the last sibling, so it always follows the heads.
            addProfileButton.SetParent(null);
            
            var head = Instantiate(prefab);
            head.Init(profile, true);
            head.transform.SetParent(container);

            addProfileButton.SetParent(container);
        }

        public void AddProfile()
        {
            // Passing nulls opens the dimensions panel without an existing profile.
            BodyDimensionsPanel.I.ShowPanel(null, null, false);
        }
    }
}
