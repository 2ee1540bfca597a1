/*
 * Draws one body profile as a coloured badge showing the first letters of its name, and lets it be
 * clicked or dragged onto a drop target. Dragging creates a ghost copy without drag support and
 * publishes it in the static dragHead. A target that keeps the ghost sets droppedOK; otherwise
 * OnEndDrag slides the ghost back and destroys it. Each frame, Update reads the owning
 * ProfileView's mode and ProjectRow.selectedRow to shrink or dim the badge, then redraws it. Init
 * must supply a profile before Start, because Start destroys heads whose profile is null or
 * unnamed.
 */
using System;
using System.Collections;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio
{
	public class ProfileHead : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, ITooltipActor
	{
		public delegate void OnClickEvent(ProfileHead head);

		public Text		pNameTxt;
		public Image	colorImg;
		public uint		nameMaxLength	= 5;
		public float	scaleTime		= 1;
		public float	DimmedValue		= 0.7f;

		private GameObject	ghost;

        [NonSerialized] public BodyModel profile;
        protected bool supportDrag;

		/// <summary>
		/// Holds the ghost currently being dragged, or null. The value is shared by all heads and
		/// drop targets.
		/// </summary>
		public static ProfileHead dragHead;
		public MonoVariable    draggedHeadRef;

		public bool droppedOK;
        private RectTransform rectTrans;

        public RectTransform bgImg;

		private OnClickEvent		onClickAction;

		public GameObject		profileContainer;
		public GameObject		profileDeleteBtn;
		public CanvasGroup		removeButtonImg;
		public iTween.EaseType scaleEaseType;
		public ProfileView      profileview;

		private int			fontSize;
		private int			substringLength;
		private Vector2		size;
		/// <summary>
		/// Set by SetSizeAndText. Once it is true, ResetUI draws with the stored size, substring
		/// length and font size instead of nameMaxLength.
		/// </summary>
		private bool		defaultsChanged;

		private bool scaledUp, scaledDown;
		private bool dimmed;

        public bool useHook;
        public PanelRegionManager.PanelHook bodyprofilepanelHook;

		public void OverrideOnClick(OnClickEvent action)
		{
			onClickAction = action;
		}

		public void Init(BodyModel p, bool supportDrag = true)
		{
			droppedOK         = false;
			profile           = p;
			this.supportDrag  = supportDrag;
		}

        void Start()
	    {
            if (profile == null || string.IsNullOrEmpty(profile.name))
            {
                Destroy(gameObject);
                return;
            }
			
            rectTrans = gameObject.GetComponentPerformance<RectTransform>();
			
			if (profileDeleteBtn)
			{
				removeButtonImg = profileDeleteBtn.GetComponentPerformance<CanvasGroup>();
            }

			ResetUI();
        }
		
		private string ProfileNameFirstLetters(int letters)
		{
			// For example, the name "Skeleton" with letters 5 gives "Skele". A name no longer than
			// letters is returned whole.
			if (profile.name.Length > letters)return profile.name.Substring(0, letters);
			else if (string.IsNullOrEmpty(profile.name))return "?";
			return profile.name;
		}
		
		public void ResetUI()
		{
			// This runs every frame from Update, so colour, dimming and text follow the current
			// profile.
			colorImg.color = Colors.AlphaChange(profile._Color, dimmed ? DimmedValue : 1);

			if (defaultsChanged)
			{
				profileContainer.GetComponentPerformance<RectTransform>().sizeDelta = size;
				profileDeleteBtn.SetActive(false);
				pNameTxt.text = ProfileNameFirstLetters(substringLength);
				pNameTxt.fontSize = fontSize;
			}
			else
			{
				pNameTxt.text = ProfileNameFirstLetters((int)nameMaxLength);
			}

			// When the string form of the profile colour equals this one value, the name is drawn
			// in black.
			if (profile._Color.ToString() == "RGBA(0.859, 0.800, 0.875, 1.000)")
			{
				pNameTxt.color = Color.black;
			}
		}

		/// <summary>
		/// Forces size for this profile head
		/// usefull to force size for drag and drop thing
		/// </summary>
		/// <param name="size"></param>
		public void ForceExternalSize(Vector2 size)
		{
			rectTrans.sizeDelta = size;
		}
		
		/// <summary>
		/// Sets the size, name length and font size used when the head is redrawn
		/// </summary>
		/// <param name="size"></param>
		/// <param name="substringLength"></param>
		/// <param name="fontSize"></param>
		public void SetSizeAndText(Vector2 size, int substringLength, int fontSize)
		{
			this.size					= size;
			this.substringLength		= substringLength;
			this.fontSize				= fontSize;
			this.defaultsChanged		= true;
		}

		protected void FlagScale(bool down)
		{
			// The scaledDown and scaledUp flags stop Update, which calls this every frame, from
			// restarting the tween. Both flags start false, so the first call starts a tween.
			if (down)
			{
				if (!scaledDown)
				{
					scaledDown = true;
					scaledUp   = false;
					iTween.ScaleTo(profileContainer, iTween.Hash("x", 0.8, "y", 0.8, "time", scaleTime, "easetype", scaleEaseType));
				}
			}
			else
			{
				if (!scaledUp)
				{
					scaledDown = false;
					scaledUp   = true;
					iTween.ScaleTo(profileContainer, iTween.Hash("x", 1, "y", 1, "time", scaleTime, "easetype", scaleEaseType));
				}
			}
		}
		
		protected void Dim (bool dim) {
			dimmed = dim;
		}

		protected void Update()
		{
			var profilehead = Performance.StartMeasurement("ProfileHead.Update");

            if (supportDrag)
            {
                switch (profileview.mode)
				{
					case ProfileView.ProfileViewMode.Dashboard:
						// In Dashboard mode, the head shrinks to 0.8 while a selected project row
						// lacks this profile. Otherwise it returns to full size.
						FlagScale(ProjectRow.selectedRow && !ProjectRow.selectedRow.HasProfile(profile.uuid));
						break;

					case ProfileView.ProfileViewMode.CoBodyDimension:
						Dim(BodyDimensionsPanel.I.selectedProfile != profile);
						break;
				}
				
				if (removeButtonImg)
				{
					removeButtonImg.blocksRaycasts  = !dragHead;
					removeButtonImg.alpha           = dragHead ? 0 : 0.5f;
                }
            }
				

			ResetUI();
			Performance.StopMeasurement(profilehead);
		}

		public void EditProfile()
		{
			// An override action comes first. Otherwise, a selected project row toggles this
			// profile in or out, and with no row selected the profile opens in the body dimensions
			// panel.
			if (onClickAction != null)
            {
                onClickAction(this);
            }
			else if( ProjectRow.selectedRow)
			{
                if (ProjectRow.selectedRow.HasProfile(profile.uuid))
                {
                    ProjectRow.selectedRow.RemoveProfile(profile.uuid);
                }
                else
                {
                    ProjectRow.selectedRow.AddProfile(profile);
                }
			}
            else
            {
                BodyDimensionsPanel.I.ShowPanel(this.profile, false);
			}
		}

		//Pop "Are you sure?" confirmation dialog
		public void DeleteProfile()
		{
			profileview.ConfirmDeleteProfile(this);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// Dragging does nothing while a project row is selected. The drop target runs before
			// this and sets droppedOK on the ghost it keeps.
			if (!supportDrag || ProjectRow.selectedRow) return;
            Debug.Log("Draghead? "+ dragHead.droppedOK);
			if (!dragHead.droppedOK)
            {
                StartCoroutine(InitiateDragDestruction(dragHead.gameObject));
            } 
			
			dragHead = null;

			if (draggedHeadRef) draggedHeadRef.Value = null;
		    Debug.Log("EndDragging " + profile.name);
		}

		private IEnumerator InitiateDragDestruction(GameObject toDestroy)
		{
			// The ghost slides back to this head over 0.3 seconds and is destroyed just after the
			// move ends.
			iTween.MoveTo(toDestroy, transform.position, 0.3f);
        yield return new WaitForSeconds(0.35f);
  
      Destroy(toDestroy);
      
  
    }
		
		public void OnDrag(PointerEventData eventData)
		{
			if (!supportDrag || ProjectRow.selectedRow) return;

            ghost.transform.position = Input.mousePosition;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!supportDrag || ProjectRow.selectedRow) return;
			Debug.Log("Begin drag!");
			// The ghost is set up without drag support, so it neither starts its own drags nor
			// reacts to the view mode. Its delete button child is removed.
			ghost = Instantiate(gameObject);
            ghost.GetComponentPerformance<ProfileHead>().Init(profile, false);


			Transform t = ghost.transform.Find("removeButton");
			if (t) Destroy(t.gameObject);

			// The ghost must not block raycasts, or it would sit under the pointer and hide the
			// drop target from the drop event.
			ghost.GetComponentPerformance<CanvasGroup>().blocksRaycasts = false;

            ghost.transform.SetParent(ProjectView.I.transform);
            ghost.transform.position = Input.mousePosition;
        
            dragHead = ghost.GetComponentPerformance<ProfileHead>();
			                
			if (draggedHeadRef) draggedHeadRef.Value = dragHead;
		}

		public string GetTooltip()
		{
			// For example, a TotalHeight of 1.824 rounds to 182 and shows as "182 cm" on the
			// second line.
			return $"{profile.name} \n{Mathf.Abs(Mathf.RoundToInt(profile.TotalHeight * 100))} cm";
		}

	}
}
