using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class FilterMasterPanel : StudioBehavior
    {
        public static FilterMasterPanel I;
        /// <summary>
        /// Parent of the generated rows; it may also hold the timeline template, which
        /// CleanOldFilters leaves in place.
        /// </summary>
        public Transform container;
        /// <summary>
        /// Template that CreateFilterLine clones once for each row.
        /// </summary>
        public FilterTimelineContainer timeline;
        public Transform detailsContainer;
        public FilterPanel filterPanel;
        /// <summary>
        /// Raised with the added FilterStruct and with each removed Filter respectively.
        /// </summary>
        [SerializeField] private StudioEventFilterStruct _filterEnabledEvent = null;
        [SerializeField] private StudioEventFilter _filterDisabledEvent = null;
    
        private bool _live;
        public bool Live
        {
            get { return _live; }
            set { _live = value; }
        }

        private UIScaler uIScaler;
        /// <summary>
        /// True only between a load that found at least one playback actor and the next unload;
        /// RedrawFilterTimelines rebuilds only while it is set.
        /// </summary>
        private bool isPlaybackFileCUrrentlyLoaded;

        public FilteredActor SelectedActor { get; private set; }

        void Awake()
        {
            FilterMasterPanel.I = this;
        }

        // Use this for initialization
        void Start()
        {
            base.Start();

            uIScaler = FindObjectOfType<UIScaler>();
            // Every change of the UI scale factor triggers a full rebuild of the rows through
            // RedrawFilterTimelines.
            uIScaler.scaleFactor.OnChange.AddListener(RedrawFilterTimelines);

            // The panel is shown only when the advanced playback setting is on; OnSettingChange
            // keeps this in sync afterwards.
            this.gameObject.SetActive(GetSetting<bool>(NorreNix.SolutionSettingsManager.Setting.studio_advanced_playback));

        }

        protected override void OnPlaybackFileUnloaded()
        {
            CleanOldFilters();

            isPlaybackFileCUrrentlyLoaded = false;
        }

        protected override void OnPlaybackFileLoaded()
        {
            // Only the first playback actor is shown; with no actors the flag stays false and the
            // rows stay as the unload left them.
            if (ActorsManager.I.playbackActors.Count > 0)
            {
                isPlaybackFileCUrrentlyLoaded = true;

                FilteredActor FA = ActorsManager.I.playbackActors[0].GetComponentInChildrenPerformance<FilteredActor>();
                InitializeForActor(FA);
            }
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            if (setting == MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT)
            {
                // A null selection clears the rows but leaves SelectedActor pointing at the
                // previous actor.
                if (value == null)
                {
                    CleanOldFilters();
                }
                else
                {
                    // The value must be a SmartsuitStudioActorValuable; any other type makes this
                    // cast throw.
                    SmartsuitStudioActorValuable sa = (SmartsuitStudioActorValuable)value;
                    FilteredActor FA = sa.Actor.GetComponentInChildrenPerformance<FilteredActor>();
                    InitializeForActor(FA);
                }
            }
        }

        void InitializeForActor(FilteredActor factor)
        {
            SelectedActor = factor;
            // Unity's Destroy is deferred to the end of the frame, so the old rows still exist
            // while the new ones are appended after them.
            CleanOldFilters();
            for (int i = 0; i < SelectedActor.GetFilterCount(); i++)
            {
                // Removed filters stay in the actor's list but get no row; hidden ones are
                // filtered again in CreateFilterLine.
                if (!SelectedActor.GetFilterAtIndex(i).removed)
                    CreateFilterLine(SelectedActor.GetFilterAtIndex(i));
            }
        }

        void CleanOldFilters()
        {
            // Walks the children from last to first and skips the template so it can be cloned
            // again.
            for (int i = container.childCount - 1; i >= 0; i--)
            {
                if (container.GetChild(i).gameObject == this.timeline.gameObject)
                    continue;

                Destroy(container.GetChild(i).gameObject);
            }
        }

        [StudioGenericMethod]
        public void AddFilter()
        {
            // Uses the filter chosen in memory, or the first entry of Sources.filters by default;
            // the as-cast gives null when the stored value is not a FilterStruct.
            FilterStruct fs = MemoryBehavior.GetMemorySetting<IValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_FILTER, Sources.filters[0]) as FilterStruct;

            AddFilter(fs);
        }

        public void AddFilter(FilterStruct filterInfo)
        {
            AddFilter(filterInfo, SelectedActor);
        }

        public void AddFilter(FilterStruct filterInfo, FilteredActor actor)
        {
            actor.AddFilter(filterInfo);

            _filterEnabledEvent.Raise(filterInfo);

            // Rows are rebuilt only when the change affects the actor on screen.
            if (actor == SelectedActor)
            {
                InitializeForActor(actor);
            }
        }

        public void RemoveFilter(Type type)
        {
            // Matches are collected first so that removal does not disturb the index loop; the
            // comparison is on the exact runtime type, so subclasses of type are not removed.
            List<Filter> fs = new List<Filter>();

            for (int i = 0; i < SelectedActor.GetFilterCount(); i++)
            {
                var filter = SelectedActor.GetFilterAtIndex(i);

                if (filter.GetType() == type)
                {
                    fs.Add(filter);
                }
            }

            fs.ForEach((Filter f) =>
            {
                SelectedActor.RemoveFilter(f);

                _filterDisabledEvent.Raise(f);
            });

            InitializeForActor(SelectedActor);
        }

        private void CreateFilterLine(Filter filter)
        {
            // Hidden filters get a row only when the advanced studio option to show them is on.
            if(!filter.Hidden || AdvancedStudioSettings.VisibleHiddenFilters.IsOn)
            {
                var ft = Instantiate<FilterTimelineContainer>(timeline);
                ft.Init(filter);
                
                // SetParent keeps the world transform, so the local scale is reset afterwards; the
                // clone is activated explicitly because the template may be inactive.
                ft.transform.SetParent(container);
                ft.transform.localScale = Vector3.one;
                ft.gameObject.SetActive( true );
            }
        }

        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if(setting == SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                // The setting value arrives here as an int, with 1 meaning on.
                this.gameObject.SetActive((int) value == 1);
            }
        }

        [StudioGenericMethod]
        public void PreProcessAll()
        {
            // Nothing happens if the actor has no filters or is already preprocessing.
            if (SelectedActor.GetFilterCount() > 0 && !SelectedActor.Preprocessing)
            {
                SelectedActor.PreprocessAllFilters();
            }
        }

        [StudioGenericMethod]
        public void DirtyAndPreprocessAll()
        {
            // Marks each filter that passes IsPreprocessable as dirty before starting the
            // preprocessing pass.
            SelectedActor.CurrentFilters.WhereAndAct(f => f.IsPreprocessable, f => f.MarkDirty());

            PreProcessAll();
        }

        /// <summary>
        /// The new scale value is ignored; only the loaded-file flag decides whether to rebuild.
        /// </summary>
        private void RedrawFilterTimelines(float value)
        {
            if (isPlaybackFileCUrrentlyLoaded)
            {
                InitializeForActor(SelectedActor);
            }
        }
    }
}
