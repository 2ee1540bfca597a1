/*
 * Builds the drop-down list of body profiles. ResetOptions destroys the old rows and creates one
 * ProfileOption per profile in the body model store. A profile made through CreateProfile is
 * remembered until the next rebuild, which opens that row's rename field and scrolls it into view.
 */
using System.Collections;
using System.Collections.Generic;
using static Jalvorix.Smartsuit.BodyModel;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class ProfileSelect : StudioBehavior {
        public GameObject options;
        public ProfileOption rowPrefab;
        public Transform container;
        public ScrollRect scroller;

        private List<ProfileOption> rows = new List<ProfileOption>();
        /// <summary>
        /// Set by CreateProfile and cleared by the first ResetOptions that finds the same object
        /// among the stored profiles.
        /// </summary>
        private BodyModel newProfile;

        public void OnNewProfile(BodyModel profile) {
            ResetOptions();
        }

        public void ToggleProfileOptions() {
            options.SetActive(!options.activeSelf);
            ResetOptions();
        }

        void Update() { }

        /// <summary>
        /// A rebuild starts by destroying the previous rows. Rows already destroyed by Delete are
        /// null here and are skipped.
        /// </summary>
        public void ResetOptions() {
            foreach (var row in rows) {
                if (row) {
                    Object.Destroy(row.gameObject);
                }
            }

            rows.Clear();
            var index = 0;
            var scrollIndex = -1;
            foreach (var profile in StoreWarehouse.Get<StoreBodyModel>().profiles) {
                var newRow = Object.Instantiate(rowPrefab);
                newRow.Init(profile, this);
                newRow.transform.SetParent(container);
                // Moves each new row to the end of the container so rows follow the store's order.
                newRow.GetComponentPerformance<RectTransform>().SetSiblingIndex(container.childCount - 1);
                rows.Add(newRow);
                // The profile is matched by reference, so only the object returned by CreateAndAdd
                // triggers the rename and scroll.
                if (newProfile == profile) {
                    newRow.Rename();
                    newProfile = null;
                    scrollIndex = index;
                }

                index++;
            }

            if (scrollIndex != -1) {
                StartCoroutine(ScrollToIndex(scrollIndex));
            }
        }

#pragma warning disable CS0162 // Unreachable code detected
        /// <summary>
        /// The position is 1 - (index + 2) / childCount. For example, index 3 with 10 children
        /// gives 1 - 5/10 = 0.5. It is set again after each of three end-of-frame waits, with
        /// childCount read afresh each time, so later frames can correct the value once the
        /// container's children settle.
        /// </summary>
        private IEnumerator ScrollToIndex(int index) {
            Debug.Log(Time.time + "Happened ");
            yield return new WaitForEndOfFrame();
            Debug.Log(Time.time + "Scroll : " + index + ": " + (1 - ((index + 2) * 1f / container.childCount)));
            scroller.verticalNormalizedPosition = 1 - ((index + 2) * 1f / container.childCount);
            yield return new WaitForEndOfFrame();
            Debug.Log(Time.time + "Scroll : " + index + ": " + (1 - ((index + 2) * 1f / container.childCount)));
            scroller.verticalNormalizedPosition = 1 - ((index + 2) * 1f / container.childCount);
            yield return new WaitForEndOfFrame();
            Debug.Log(Time.time + "Scroll : " + index + ": " + (1 - ((index + 2) * 1f / container.childCount)));
            scroller.verticalNormalizedPosition = 1 - ((index + 2) * 1f / container.childCount);
        }
#pragma warning restore CS0162 // Unreachable code detected
        /// <summary>
        /// Waits three end-of-frame points, then scrolls to the bottom.
        /// </summary>
        private IEnumerator ScrollDownEnum() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            scroller.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// Only creates and records the profile. The rename and scroll happen on the next
        /// ResetOptions, for example through OnNewProfile or ToggleProfileOptions.
        /// </summary>
        public void CreateProfile() {
            newProfile = StoreWarehouse.Get<StoreBodyModel>().CreateAndAdd();
        }
    }
}
