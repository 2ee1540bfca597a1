/*
 * Lists recent projects as instantiated rows, built from the solutions in the studio settings.
 * Every rebuild destroys the current rows, copies and sorts the solutions, then creates one row
 * per solution in the chosen order. The date and name sorts flip their direction on each call.
 * ResetNewSolutions shows the newest first and pushes that order into the projects data source. It
 * runs on Start and whenever a new solution is reported.
 */
using System.Collections.Generic;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecentProjectsView : MonoBehaviour
    {
        [SerializeField]
        private DataSourceProjects _projectsSource;

        public StudioSettingsReference studioSettings;
        public ProjectRow prPrefab;
        public Transform container;

        /// <summary>
        /// Tracks the rows currently shown so each rebuild can destroy them first.
        /// </summary>
        private List<ProjectRow> projectRows = new List<ProjectRow>();
        /// <summary>
        /// The flag is true when the last name sort showed A to Z. The next name sort reverses it.
        /// </summary>
        private bool isNameAsc = false;
        private bool isDateAsc = false;
        private void Start()
        {
            ResetNewSolutions();
        }
        
        public void SortByDate()
        {
            foreach (ProjectRow pr in projectRows)
            {
                Destroy(pr.gameObject);
            }
            projectRows.Clear();
            
            List<Solution> solutions = new List<Solution>();
            solutions.AddRange(studioSettings.Value.solutions);
            
            // The copy is sorted newest first: comparing you against me reverses the natural
            // order. The list held by the settings is not reordered.
            solutions.Sort(delegate (Solution me, Solution you) {
                return you.creationDate.CompareTo(me.creationDate);
            });
            
            // Newest first when the last date sort was oldest first. The first call, with the flag
            // false, takes the reverse loop below and shows oldest first.
            if (isDateAsc)
            {
                for (int i = 0; i < solutions.Count; i++)
                {
                    var pr = Instantiate(prPrefab);
                    pr.gameObject.SetActive(true);
                    pr.Init(solutions[i]);
                    pr.Reset(null);
                    projectRows.Add(pr);
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position, which suits layout groups.
                    pr.transform.SetParent(container, false);
                }

                isDateAsc = false;
            }
            else
            {
                for (int i = solutions.Count - 1; i >= 0 ; i--)
                {
                    var pr = Instantiate(prPrefab);
                    pr.gameObject.SetActive(true);
                    pr.Init(solutions[i]);
                    pr.Reset(null);
                    projectRows.Add(pr);
                    pr.transform.SetParent(container, false);
                }

                isDateAsc = true;
            }
        }

        public void SortByName()
        {
            foreach (ProjectRow pr in projectRows)
            {
                Destroy(pr.gameObject);
            }
            projectRows.Clear();
            
            List<Solution> solutions = new List<Solution>();
            solutions.AddRange(studioSettings.Value.solutions);

            // Sorts the copy Z to A by name, using string CompareTo with the operands swapped.
            solutions.Sort(delegate (Solution me, Solution you) {
                return you.name.CompareTo(me.name);
            });

            // The first call, with isNameAsc false, walks backwards and shows A to Z, then sets
            // the flag, so the next call shows Z to A.
            if (isNameAsc)
            {
                for (int i = 0; i < solutions.Count; i++)
                {
                    var pr = Instantiate(prPrefab);
                    pr.gameObject.SetActive(true);
                    pr.Init(solutions[i]);
                    pr.Reset(null);
                    projectRows.Add(pr);
                    pr.transform.SetParent(container, false);
                }

                isNameAsc = false;
            }
            else
            {
                for (int i = solutions.Count - 1; i >= 0 ; i--)
                {
                    var pr = Instantiate(prPrefab);
                    pr.gameObject.SetActive(true);
                    pr.Init(solutions[i]);
                    pr.Reset(null);
                    projectRows.Add(pr);
                    pr.transform.SetParent(container, false);
                }

                isNameAsc = true;
            }
        }
        
        public void ResetNewSolutions()
        {
            foreach (ProjectRow pr in projectRows)
            {
                Destroy(pr.gameObject);
            }
            
            projectRows.Clear();

            List<Solution> solutions = new List<Solution>();
            solutions.AddRange(studioSettings.Value.solutions);

            // Newest first, whatever the two sort toggles currently say; the toggle flags are left
            // unchanged.
            solutions.Sort(delegate(Solution me, Solution you)
            {
                return you.creationDate.CompareTo(me.creationDate);
            });

            for (int i = 0; i < solutions.Count; i++)
            {
                var pr = Instantiate(prPrefab);
                pr.gameObject.SetActive(true);
                pr.Init(solutions[i]);
                pr.Reset(null);
                projectRows.Add(pr);
                pr.transform.SetParent(container, false);
            }
            
           // The data source receives the same newest first list that the rows were built from.
           _projectsSource.SyncWith(solutions);
        }
        
        public void OnNewSolution(Solution solution)
        {
            // The passed solution is not used directly; the whole list is rebuilt from the studio
            // settings.
            ResetNewSolutions();
        }
    }
}
