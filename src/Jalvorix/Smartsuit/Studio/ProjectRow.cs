/*
 * One row in the recent-projects list. It shows a solution's name, creation date and take count,
 * plus a strip of profile heads for the project's default body models. The heads list and the
 * project file's defaultProfileNames are kept in step: drag-and-drop additions and removals are
 * written back through the project store. The static selectedRow is shared by all rows to drive
 * highlighting, and a quick second click opens the solution. Init must set the solution before
 * Start runs, or the row disables itself.
 */
using Studio.Scripts.Definitions.Performance;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorreNix;
using Jalvorix.Structs;
using System;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio
{
	/// <summary>
	/// Row representing a project on the project view.
	/// </summary>
	public class ProjectRow : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public SolutionReference currentSolution;
		public ProjectFileReference currentProjectFile;
		public RecentProjectsView projectsview;

		public static ProjectRow selectedRow;

		public Button removeBtn;

		private NorreNix.Solution solution;

		[SerializeField]
		private IntVariable _enabledView;
		public Text pathTxt;
		public Text dateTxt;
		public Text descrTxt;

		/// <summary>
		/// Scroll view content
		/// </summary>
		public Transform profilesContainer;

		bool started;


		/// <summary>
		/// Rebuilt from the heads on every read, so it follows the current head order, and each
		/// HasProfile call scans the whole list.
		/// </summary>
		List<string> defaultProfiles
		{
			get
			{
				List<string> profiles = new List<string>();
				foreach (var head in heads)
				{
					profiles.Add(head.profile.uuid);
				}
				return profiles;
			}
		}

		public bool HasProfile(string uuid)
		{
			return defaultProfiles.Contains(uuid);
		}

		public void Init(NorreNix.Solution sol)
		{
			this.solution = sol;
		}

		/// <summary>
		/// Rows match solutions by path and ignore events for other solutions; the saved file is
		/// passed on so Reset does not reload it.
		/// </summary>
		public void OnSaveProjectFile(NorreNix.Solution solution, NorreNix.ProjectFile file)
		{
			if (solution.path == this.solution.path)
			{
				// Update reference
				Reset(file);
			}
		}

		public void OnDeleteSolution(NorreNix.Solution solution)
		{
			if (solution.path == this.solution.path)
			{
				Destroy(gameObject);
			}
		}

		void Start()
		{
			// Set before the null check, so Reset calls arriving later always update the text
			// fields.
			started = true;
			if (solution == null)
			{
				gameObject.SetActive(false);
				return;
			}
			Reset();
			outline = this.GetComponentPerformance<Outline>();
		}

		Outline outline;
		/// <summary>
		/// The outline is fetched lazily if it was missing at Start. When nothing is selected the
		/// outline is disabled, and only its stored color reflects whether a head is being dragged.
		/// </summary>
		void Update()
		{
			if (!outline)
			{
				outline = this.GetComponentPerformance<Outline>();
			}

			if (outline)
			{
				if (selectedRow)
				{
					outline.enabled = (selectedRow == this);
					outline.effectColor = (selectedRow == this) ? Jalvorix.Colors.Green : Jalvorix.Colors.White;
				}
				else
				{
					outline.enabled = false;
					outline.effectColor = ProfileHead.dragHead ? Jalvorix.Colors.White : Jalvorix.Colors.LightGrey;
				}
			}
		}

		public void OnBodyModelDeleted(BodyModel model)
		{
			if (HasProfile(model.uuid))
			{
				RemoveProfile(model.uuid);
			}
		}

		public int profileSize = 32;

		public ProfileHead headPrefab;

		/// <summary>
		/// Starting far in the past ensures the first click is never taken as a double click.
		/// </summary>
		float lastTimeClicked = -4;

		List<ProfileHead> heads = new List<ProfileHead>();

		/// <summary>
		/// With no file given, the project is loaded from the store. Heads are rebuilt with save
		/// set to false, so a rebuild never writes the file back; ids that yield a null profile,
		/// and duplicate ids, are skipped by AddProfile.
		/// </summary>
		public void Reset(NorreNix.ProjectFile pFile = null)
		{
			if (pFile == null)
			{
				pFile = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
			}

			if (started)
			{
				pathTxt.text = solution.name;
				dateTxt.text = solution.creationDate.ToString("MMM dd, yyyy");
				descrTxt.text = "Takes: " + pFile.numOfRecordings;
			}
			List<string> files = pFile.defaultProfileNames;
			foreach (var head in heads)
			{
				Destroy(head.gameObject);
			}
			heads.Clear();
			foreach (var id in files)
			{
				AddProfile(StoreWarehouse.Get<StoreBodyModel>().GetProfileByUUID(id), false);
			}
		}

		/// <summary>
		/// Null profiles and profiles already shown are ignored.
		/// </summary>
		public void AddProfile(BodyModel profile, bool save = true)
		{
			if (profile == null || HasProfile(profile.uuid)) return;

			var head = Instantiate(headPrefab);

			head.Init(profile);
			head.SetSizeAndText(new Vector2(profileSize, profileSize), 1, 11);
			head.transform.SetParent(profilesContainer, false);

			heads.Add(head);

			if (save)
			{
				Debug.Log("Saving : " + defaultProfiles.Count);
				NorreNix.ProjectFile pFile;
				// If this row's solution is the open one, the in-memory project file is edited so
				// the open project and the stored file agree. Otherwise a fresh copy is loaded
				// from the store.
				if (currentSolution.Value != null && solution.path == currentSolution.Value.path)
				{
					pFile = currentProjectFile.Value;
				}
				else
				{
					pFile = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
				}

				pFile.defaultProfileNames = defaultProfiles;
				StoreWarehouse.Get<StoreSolutionProject>().Store(solution, pFile);
			}
		}

		/// <summary>
		/// Every head with the uuid is destroyed, but only the last match is removed from the list;
		/// AddProfile's duplicate check leaves at most one. The file is rewritten even when nothing
		/// matched.
		/// </summary>
		public void RemoveProfile(string uuid)
		{
			ProfileHead found = null;
			foreach (var pH in heads)
			{
				if (pH.profile.uuid == uuid)
				{
					Destroy(pH.gameObject);
					found = pH;
				}
			}
			if (found)
			{
				heads.Remove(found);
			}


			NorreNix.ProjectFile pFile;
			if (currentSolution.Value != null && solution.path == currentSolution.Value.path)
			{
				pFile = currentProjectFile.Value;
			}
			else
			{
				pFile = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
			}

			pFile.defaultProfileNames = defaultProfiles;
			StoreWarehouse.Get<StoreSolutionProject>().Store(solution, pFile);
		}

		/// <summary>
		/// Open solution. Hook on button.
		/// </summary>
		public void OpenSolution()
		{
			// Clears the shared selection, publishes this solution as current and sets the shared
			// view variable to 1.
			selectedRow = null;
			currentSolution.Value = solution;
			_enabledView.Value = 1;
		}

		/// <summary>
		/// A click toggles selection, and two clicks within 0.3 s open the solution. For example, a
		/// click at 5.0 selects the row; a click at 5.2 first deselects it, then opens it, which
		/// leaves nothing selected.
		/// </summary>
		public void SelectSolution()
		{
			selectedRow = (selectedRow == this) ? null : this;
			if (Time.time - lastTimeClicked < .3f)
			{
				OpenSolution();
			}
			lastTimeClicked = Time.time;
		}

		/// <summary>
		/// Delete solution. Hook on button.
		/// </summary>
		public void DeleteSolution()
		{
			Debug.LogWarning("Deleting Solution");
			StoreWarehouse.Get<StoreSolution>().DeleteSolution(solution);
			projectsview.ResetNewSolutions();
		}

		/// <summary>
		/// Accepts a dragged profile head: it adds and saves the profile, marks the drag as
		/// handled, and destroys the dragged copy.
		/// </summary>
		public void OnDrop(PointerEventData eventData)
		{
			if (ProfileHead.dragHead)
			{
				AddProfile(ProfileHead.dragHead.profile);
				ProfileHead.dragHead.droppedOK = true;
				Destroy(ProfileHead.dragHead.gameObject);
			}

			Debug.Log("on drop");
		}

		/// <summary>
		/// The remove button is clickable only while the pointer is over the row.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			removeBtn.interactable = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			removeBtn.interactable = false;
		}
	}
}
