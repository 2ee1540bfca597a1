/*
 * Base for a UI widget that edits one member of a Filter, where F1 is the edited value's type and
 * F2 describes the member. Init binds the filter and member and subscribes to the filter's
 * OnChange. Start then copies the model value into the widget. SetValue commits user edits back
 * through the subclass's UpdateValue and raises OnChange. Init must run before Start, or the
 * widget stays inert.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public abstract class FilterFieldAbstract<F1, F2> : StudioBehavior where F2 : FilterMember {
        public Text title;
        public delegate void FilterFieldDel();
        /// <summary>
        /// Will be invoked by either the ChildType or ChildPerformanceType after a change happened
        /// </summary>
        public event FilterFieldDel OnChange;
        protected F2 field;
        protected Filter filter;
        /// <summary>
        /// False as soon as GetFilterOfType finds no match for any required type that derives from
        /// Filter. Types that do not derive from Filter, including Filter itself, are skipped.
        /// </summary>
        private bool SatisfiesRequirements {
            get {
                foreach (RequiresFilter requirement in field.requirements) {

                    foreach (Type requiredFilter in requirement.RequiredFilters) {
                        if (!requiredFilter.IsSubclassOf(typeof(Filter))) continue;
                        if (!filter.GetFilterOfType(requiredFilter)) {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Stays true until Start has filled the widget, and stays true for good if no filter was
        /// bound, so SetValue does nothing in either state.
        /// </summary>
        bool initializing = true;
        protected new void Start() {
            initializing = true;
            base.Start();
            if (filter == null) {
                // do nothing
                return;
            }
            Filter_OnChange();
            title.text = field.Title;
            initializing = false;
            if (!SatisfiesRequirements) {
                DisableFields();
            }
        }

        /// <summary>
        /// The title's alpha is taken from each selectable's disabled colour in turn, so the last
        /// selectable found decides it.
        /// </summary>
        private void DisableFields() {
            var selectables = transform.GetComponentsInChildrenPerformance<Selectable>();
            foreach (var selectable in selectables) {
                selectable.interactable = false;
                title.color = new Color(title.color.r, title.color.g, title.color.b, selectable.colors.disabledColor.a);
            }
        }

        protected abstract void Filter_OnChange(); // Triggered by filter
        public abstract F1 GetValue();

        protected void TriggerChange() {
            OnChange?.Invoke();
        }

        /// <summary>
        /// Unhooking the previous filter first stops a re-bound widget from still reacting to the
        /// old filter's changes.
        /// </summary>
        public virtual void Init(Filter filter, F2 f) {
            if (this.filter != null) {
                this.filter.OnChange -= Filter_OnChange;
            }
            filter.OnChange += Filter_OnChange;
            this.field = f;
            this.filter = filter;
        }

        public void SetValue() {
            // When the parsed widget value equals the model, the widget is rewritten from the
            // model instead, so unparsable text is replaced by the stored value.
            if (!initializing) {
                if (AreValuesDifferent(GetParsableValue(), GetValue()))
                {
                    UpdateValue();
                    TriggerChange();
                }
                else
                {
                    Filter_OnChange();
                }
            }
        }

        protected new void OnDestroy() {
            base.OnDestroy();
            if (filter != null) {
                filter.OnChange -= Filter_OnChange;
            }
        }

        protected abstract F1 GetParsableValue();
        protected abstract bool AreValuesDifferent(F1 first, F1 second);
        protected abstract void UpdateValue();
    }
}
