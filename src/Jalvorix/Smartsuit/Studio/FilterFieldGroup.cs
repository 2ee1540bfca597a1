/*
 * Collapsible header that shows or hides its expand object and moves other field widgets under it.
 * Its value methods return constants, so SetValue never commits anything.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio.Filters;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldGroup : FilterFieldAbstract<int, FilterField> {
        bool isOpen = false;

        [SerializeField]
        GameObject expand;
        void Start() {
            base.Start();
            // Runs even when no filter is bound, so the group always starts closed.
            ForceState();
        }

        public void Execute() {
            isOpen = !isOpen;
            ForceState();
        }

        private void ForceState() {
            expand.SetActive(isOpen);
        }
        
        public override int GetValue() {
            return 1;
        }

        protected override void UpdateValue() {
        }


        protected override void Filter_OnChange() {
        }

        protected override int GetParsableValue() {
            return 1;
        }

        protected override bool AreValuesDifferent(int first, int second) {
            return false;
        }

        /// <summary>
        /// Logs the move, then parents obj under expand so it shows and hides together with the
        /// group.
        /// </summary>
        public void AddChild(Transform obj) {
            Debug.LogError($"Adding parent for object {obj.name} --> {expand.name}");
            obj.SetParent(expand.transform);
        }
    }
}
