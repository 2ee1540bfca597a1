/*
 * Shows the profiles of a body-profile data source as ProfileHead instances and handles their
 * deletion. The list is rebuilt from scratch on enable, in Start, on Refresh and whenever the data
 * source reports a change, and the previous heads are destroyed first. Heads read mode each frame
 * to decide how to scale or dim. Deleting takes two steps. A head's DeleteProfile calls
 * ConfirmDeleteProfile, which remembers the head and shows a dialog. The dialog's buttons then
 * call DeleteMarkedProfile or RemoveConfirmation.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Smartsuit;
using NorreNix;
namespace Jalvorix.Smartsuit.Studio{
   [StudioGenericComponent]
   public class ProfileView : StudioBehavior
   {
      public DataSourceBodyProfiles profilesSet;

      public enum ProfileViewMode
      {
         Default,
         Dashboard,
         CoBodyDimension,
         Selector,
         ProjectRow
      }
      /// <summary>
      /// Each head's Update reads this. Dashboard scales heads against the selected project row,
      /// and CoBodyDimension dims every head but the selected profile.
      /// </summary>
      public ProfileViewMode mode;

      //This list is to keep track of instantiated profiles
      private List<ProfileHead> profiles = new List<ProfileHead>();
      public ProfileHead prefab;
      public Transform container;
      public Transform addProfileButton;
      public StudioPanel profileDeleteConfirmation;
      public PanelRegionManager.PanelHook bodydimhook;

      private bool firstrun = true;

      //profile head to delete previously selected
      private ProfileHead markedForDeletion;

      private void Start()
      {

         base.Start();
         if (profileDeleteConfirmation)
         {
            profileDeleteConfirmation.HidePanel();
         }

         BuildList();
         // The handler is added after the first build. OnDestroy removes it so the source stops
         // calling into a destroyed view.
         profilesSet.OnDataChange += ProfilesSet_OnDataChange;
      }

      private void ProfilesSet_OnDataChange()
      {
         Debug.Log("<color=red>profile set changed</color> " + profilesSet.Count);
         BuildList();
      }

      private void OnEnable()
      {
         // OnEnable runs before Start on first activation, so the list is built here and again in
         // Start.
         Refresh();
      }

      private void OnDisable()
      {
      }

      private void OnDestroy()
      {
         base.OnDestroy();
         profilesSet.OnDataChange -= ProfilesSet_OnDataChange;
         RemoveList();

      }

      public void Refresh()
      {
         BuildList();
      }

      public void BuildList()
      {
         // Clearing first keeps repeated rebuilds from stacking duplicate heads.
         RemoveList();
         foreach (BodyModel value in profilesSet)
         {
            var head = CreateHead(value);
            if (head)
            {
               profiles.Add(head);
               head.ResetUI();
            }
         }
      }

      private void RemoveList()
      {
         Debug.Log("Destroy profiles list");
         foreach (ProfileHead head in profiles)
         {
            if (head != null && head.gameObject)
            {
               Destroy(head.gameObject);
            }
         }
         profiles.Clear();
         firstrun = false;
      }

      public void OnProfileDeleted(BodyModel profile)
      {

      }

      public void OnNewProfile(BodyModel profile)
      {

      }

      private ProfileHead CreateHead(BodyModel profile)
      {
         ProfileHead head = Instantiate(prefab) as ProfileHead;

         head.Init(profile);
         // The scale is reset because SetParent keeps the world scale by default, which would
         // leave the head scaled relative to its new parent.
         head.transform.SetParent(container);
         head.transform.localScale = Vector3.one;

         // The view reference must be set before the head's first Update, which reads
         // profileview.mode.
         head.profileview = this;
         return head.GetComponent(typeof(ProfileHead)) as ProfileHead;
      }

      //Confirmation dialog callback on "Yes" to delete profile
      public void DeleteMarkedProfile()
      {
         if (markedForDeletion != null)
         {
            StoreWarehouse.Get<StoreBodyModel>().Delete(markedForDeletion.profile);

            Destroy(markedForDeletion.gameObject);
         }

         profileDeleteConfirmation.HidePanel();
      }

      //The Remove Confirmation Panel has a "Cancel Button which calls this"
      public void RemoveConfirmation()
      {
         markedForDeletion = null;
         profileDeleteConfirmation.HidePanel();
      }

      public void ConfirmDeleteProfile(ProfileHead head)
      {
         markedForDeletion = head;
         // The confirmation panel is centred on the head being deleted and tinted with its profile
         // colour.
         profileDeleteConfirmation.ShowPanel(new PanelRegionManager.PanelHook
         {
            frame = head.GetComponentPerformance<RectTransform>(),
            frameAnchor = TextAnchor.MiddleCenter,
            panelAnchor = TextAnchor.MiddleCenter
         });
         
         profileDeleteConfirmation.transform.GetComponentPerformance<Image>().color = head.profile._Color;
      }


      [StudioGenericMethod]
      public void AddProfile()
      {
         BodyDimensionsPanel.I.ShowPanel(null);
      }

      public void AddProfileMaintainScope()
      {
         BodyDimensionsPanel.I.ShowPanel(null,true, 1);
      }

      [StudioGenericMethod]
      public void AddProfileAndAssignProject()
      {
         BodyDimensionsPanel.I.ShowPanel(null, keepActor: false, autoAdd: true, placement: 1);
      }

   }
}
