/*
 * Builds an editing panel for the filter supplied by an IFilterProvider found on a parent object.
 * Start walks the filter's fields by reflection and instantiates a matching field prefab for each
 * supported type; struct fields get a group row with one child per supported member. It then adds
 * a button per filter method and hides the template prefabs. Every row's OnChange goes to
 * SaveChanges, which either marks a playback filter dirty and re-seeks, or saves the filter as a
 * live filter. In playback the panel destroys itself when a new file loads, and LateUpdate sizes
 * it by hand to its rows.
 */
using System.Reflection;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterPanel : MonoBehaviour
    {
        public Text title;
        public Transform applyButton;

        [Header("Prefabs")] public FilterFieldBool boolField;
        public FilterFieldFloat floatField;
        public FilterFieldInt intField;
        public FilterFieldString stringField;
        public FilterFieldButton buttonField;

        public FilterFieldVector3 vector3Field;

        public FilterFieldDropdown dropdownField;
        public FilterFieldGroup groupField;

        //Group fields
        public FilterFieldGroupBool boolGroupField;
        public FilterFieldGroupFloat floatGroupField;
        public FilterFieldGroupInt intGroupField;
        public FilterFieldGroupString stringGroupField;

        public FilterFieldGroupVector3 vector3GroupField;

        public FilterFieldGroupDropdown dropdownGroupField;
        public Transform container;

        private RectTransform rectTrans;
        public ContentSizeFitter fitter;
        public ToggleButton toggleVisibilityButton;

        private IFilterProvider filterProvider;

        private bool registeredOnFileLoad;

        /// <summary>
        /// Instantiates a top-level row for a field and hooks its changes to SaveChanges. A row is
        /// skipped when the provider is live and the field's attribute does not support live
        /// editing.
        /// </summary>
        private void AddRow<T, F1>(T prefab, FilterField field) where T : FilterFieldAbstract<F1, FilterField>
        {
            if (!(filterProvider.IsLive() && !field.attr.SupportsLive))
            {
                T _field = Instantiate(prefab);
                // The templates are deactivated at the end of Start, so each clone's component is
                // enabled explicitly.
                _field.enabled = true;
                _field.Init(filterProvider.GetFilter(), field);
                _field.transform.SetParent(container);
                // Reparenting keeps world scale, so local scale is reset to one.
                _field.transform.localScale = Vector3.one;
                _field.OnChange += SaveChanges;
            }
        }

        /// <summary>
        /// Same as the other overload, but for one member of a struct field: the row is initialized
        /// with the member's FieldInfo and placed under the group row through AddChild.
        /// </summary>
        private void AddRow<T, F1>(FilterFieldGroup parent, T prefab, FilterField field, FieldInfo member) where T : FilterFieldGroupAbstract<F1, FilterField>
        {
            if (!(filterProvider.IsLive() && !field.attr.SupportsLive))
            {
                T _field = Instantiate(prefab);
                _field.enabled = true;
                _field.Init(filterProvider.GetFilter(), field, member);
                _field.OnChange += SaveChanges;
                parent.AddChild(_field.transform);
                _field.transform.localScale = Vector3.one;
            }
        }

        private void Start()
        {
            filterProvider = this.GetComponentInParentPerformance<IFilterProvider>();
            // Without a provider or a filter, the panel stays empty and Start returns before any
            // template is hidden or the title is set.
            if (filterProvider == null || !filterProvider.GetFilter())
            {
                return;
            }

            foreach (FilterField field in filterProvider.GetFilter().Fields)
            {
                // The order of the checks matters. An int field with no Options gets a numeric
                // input, while an int with Options becomes a dropdown. Any other value type falls
                // through to the struct group branch, and reference types other than string get no
                // row.
                if (field.info.FieldType==typeof(Vector3))
                {
                    AddRow<FilterFieldVector3, Vector3>(vector3Field, field);
                }
                else if (field.info.FieldType == typeof(string))
                {
                    AddRow<FilterFieldString, string>(stringField, field);
                }
                else if (field.info.FieldType == typeof(int) && (field.attr.Options == null || field.attr.Options.Length == 0))
                {
                    AddRow<FilterFieldInt, int>(intField, field);
                }
                else if (field.info.FieldType == typeof(int))
                {
                    AddRow<FilterFieldDropdown, int>(dropdownField, field);
                }
                else if (field.info.FieldType == typeof(float))
                {
                    AddRow<FilterFieldFloat, float>(floatField, field);
                }
                else if (field.info.FieldType == typeof(bool))
                {
                    AddRow<FilterFieldBool, bool>(boolField, field);
                }
                else if (field.info.FieldType.IsValueType)
                {
                    if (!(filterProvider.IsLive() && !field.attr.SupportsLive))
                    {
                        FilterFieldGroup _field = Instantiate(groupField);
                        _field.Init(filterProvider.GetFilter(), field);
                        _field.transform.SetParent(container);
                        _field.transform.localScale = Vector3.one;
                        Debug.LogError("Found struct : " + field.info.FieldType);
                        // Only public fields of the struct are visited, and members of unsupported
                        // types are skipped without a row.
                        foreach (FieldInfo member in field.info.FieldType.GetFields())
                        {
                            Debug.LogError("Found member : " + member.Name + " -- " + member.FieldType.Name);
                            if (member.FieldType == typeof(Vector3))
                            {
                                AddRow<FilterFieldGroupVector3, Vector3>(_field, vector3GroupField, field, member);
                            }
                            else if (member.FieldType == typeof(string))
                            {
                                AddRow<FilterFieldGroupString, string>(_field, stringGroupField, field, member);
                            }
                            else if (member.FieldType == typeof(int) && (field.attr.Options == null || field.attr.Options.Length == 0))
                            {
                                AddRow<FilterFieldGroupInt, int>(_field, intGroupField, field, member);
                            }
                            else if (member.FieldType == typeof(int))
                            {
                                AddRow<FilterFieldGroupDropdown, int>(_field, dropdownGroupField, field, member);
                            }
                            else if (member.FieldType == typeof(float))
                            {
                                AddRow<FilterFieldGroupFloat, float>(_field, floatGroupField, field, member);
                            }
                            else if (member.FieldType == typeof(bool))
                            {
                                AddRow<FilterFieldGroupBool, bool>(_field, boolGroupField, field, member);
                            }
                        }
                    }
                }
            }

            //if the filter is not live add run buttons
            foreach (FilterMethod filterFieldsMethod in filterProvider.GetFilter().Methods)
            {
                // Method buttons follow the same live-support rule as fields.
                if (!(filterProvider.IsLive() && !filterFieldsMethod.attr.SupportsLive))
                {
                    FilterFieldButton _fieldButtonButton = Instantiate(buttonField);
                    _fieldButtonButton.Init(filterProvider.GetFilter(), filterFieldsMethod);
                    _fieldButtonButton.transform.SetParent(container);
                    _fieldButtonButton.transform.localScale = Vector3.one;
                }
            }

            // The templates are hidden only after all cloning, so every clone was copied from an
            // active GameObject.
            boolField.gameObject.SetActive(false);
            intField.gameObject.SetActive(false);
            floatField.gameObject.SetActive(false);
            stringField.gameObject.SetActive(false);
            buttonField.gameObject.SetActive(false);
            vector3Field.gameObject.SetActive(false);
            dropdownField.gameObject.SetActive(false);
           groupField.gameObject.SetActive(false);
           rectTrans = this.GetComponentPerformance<RectTransform>();
            // The ContentSizeFitter is switched off so that the height set manually in LateUpdate
            // is not overwritten.
            this.GetComponentPerformance<ContentSizeFitter>().enabled = false;
            // Detaching and reattaching makes the apply button the last child of the container,
            // below all generated rows.
            applyButton.SetParent(null);
            applyButton.SetParent(container);
            title.text = filterProvider.GetFilter().Title;
            // Toggle state 0 means active and 1 means inactive, matching ToggleVisibility.
            toggleVisibilityButton.SilentState = filterProvider.GetFilter().active ? 0 : 1;
            if (IsPlayback())
            {
                // The flag records the subscription so that OnDestroy only unsubscribes what was
                // added.
                registeredOnFileLoad = true;
                RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
            }
        }

        bool IsPlayback()
        {
            // Each link in the chain is tested with an implicit bool conversion, so a missing
            // filter, actor holder or actor yields false instead of throwing.
            return filterProvider.GetFilter() && filterProvider.GetFilter().FilteredActor && filterProvider.GetFilter().FilteredActor.Actor &&
                   filterProvider.GetFilter().FilteredActor.Actor.isPlayback;
        }

        void RawPlayback_OnFileLoaded()
        {
            // A newly loaded recording replaces the filters this panel edits, so the panel removes
            // itself.
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            if (registeredOnFileLoad)
            {
                RawPlayback.OnFileLoaded -= RawPlayback_OnFileLoaded;
            }
        }

        private void SaveChanges()
        {
            Debug.Log("Saving panel changes!");
            if (IsPlayback())
            {
                // While playback is paused, seeking to the current time replays that moment with
                // the dirty filter.
                filterProvider.GetFilter().MarkDirty(true);
                if (!RawPlayback.PlayingS)
                {
                    RawPlayback.GoToS(RawPlayback.S_CurrentTime);
                }
            }
            else
            {
                // Outside playback, the filter is saved through the live filter manager instead.
                LiveFiltersManager.I.SaveLiveFilter(filterProvider.GetFilter());
            }
        }

        public void Remove()
        {
            if (IsPlayback())
            {
                // Only playback filters can be removed. The filter leaves the meta file's list
                // before listeners are notified and the panel is destroyed.
                RawPlayback.currentMetaFile.filters.Remove(filterProvider.GetFilter());
                SaveChanges();
                RawPlayback.currentMetaFile.NotifyChange();
                Destroy(gameObject);
            }
        }

        public void ToggleVisibility(int state)
        {
            if (IsPlayback())
            {
                // State 0 makes the filter active; any other value deactivates it.
                filterProvider.GetFilter().active = state == 0;
                SaveChanges();
            }
        }

        private bool expanded = true;

        public void ToggleExpand()
        {
            // Only flips the flag; LateUpdate applies the new height.
            expanded = !expanded;
        }

        private void LateUpdate()
        {
            // Start assigns rectTrans only after a filter is found, so an empty panel is never
            // resized.
            if (rectTrans == null)
            {
                return;
            }

            if (expanded)
            {
                // The expanded height is the sum of the active children's heights; for example, a
                // 30-unit header and two 40-unit rows give 110.
                float height = 0;
                for (int i = 0; i < rectTrans.childCount; i++)
                {
                    RectTransform child = (RectTransform)rectTrans.GetChild(i);
                    if (child.gameObject.activeSelf)
                    {
                        height += child.rect.height;
                    }
                }


                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, height);
            }
            else
            {
                // The collapsed height sums the first three children whether they are active or
                // not, so the panel needs at least three children, and each must be a
                // RectTransform.
                float height = 0;
                for (int i = 0; i < 3; i++)
                {
                    RectTransform child = (RectTransform)rectTrans.GetChild(i);
                    height += child.rect.height;
                }

                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, height);
            }
        }

        public void Apply()
        {
        }
    }
}
