/*
 * Runs a chain of filters over one actor's frames, for both live suits and recording playback.
 * Filters are held in a FiltersDataSource sorted by Order, and RemoveFilter only flags them as
 * removed, so a later AddFilter of the same type revives the existing instance; most loops
 * therefore skip removed or inactive entries. Each received frame gets a timestamp and frame
 * index, then passes through the active filters in order between the before and after events.
 * Update and LateUpdate drive the per-frame filter callbacks, widget visibility, looper syncing
 * and the copying of live settings. PrepareForPreprocessing and RestoreFromPreprocessing bracket a
 * preprocess pass, saving and then restoring the zoom range, playback time, loop flag, speed and
 * region.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Studio.Scripts.ActivityBar.ControlPanel.Filters;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Networking;
using NorreNix;
using Studio.Scripts.Definitions.References;
using UnityEngine;

#pragma warning disable CS0612

namespace Jalvorix.Smartsuit.Studio.Filters
{
  public class FilteredActor : SmartsuitStudioLinked<SmartsuitStudioActor>
  {
    #region STATIC

    public static FilteredActor selectedActor;

    #endregion

    #region EVENTS

    public delegate void FilterEventDelegate(FilterEventState state);

    public event FilterEventDelegate OnFilterAfterFrameApplied;
    public event FilterEventDelegate OnFilterBeforeFrameApplied;

    #endregion


    #region VARIABLES

    /// <summary>
    /// Looked up in Start from the actor's children; only playback paths read it.
    /// </summary>
    private RawPlayback playback;

    #region INSPECTOR_VARIABLES

    public StudioEvent OnPrepareForPreprocess;

    public StudioEvent OnPreprocessDone;

    public RecInfoReference activeRecording;

    [SerializeField] private DataSourceVr liveVrData;

    [SerializeField] private global::Studio.Scripts.CommandRegistry.Shared.CommandRegistry commandRegistry;

    [SerializeField] private StudioStringData _commandLogs;

    private CommandDefinition _definition;

    public FloatReference playbackSpeed;

    #endregion

    private int frameCount;
    private int currentFrame;
    /// <summary>
    /// Live: running time kept continuous across hub clock resets by CalculateTimestamp; playback:
    /// the frame's playbackTime.
    /// </summary>
    private float timestamp;

    /// <summary>
    /// Offset added to the live hub timestamp after the hub clock jumps backwards.
    /// </summary>
    private float accumulatedTimestamp;
    /// <summary>
    /// Starts at -2 so the first live frame cannot trigger the reset branch unless its hub
    /// timestamp is below -4.
    /// </summary>
    private float previousTimestamp = -2f;

    /// <summary>
    /// Guards RestoreFromPreprocessing so it restores only values that PrepareForPreprocessing
    /// actually saved.
    /// </summary>
    private bool preparedForPreprocessing;

    public bool Preprocessing { get; private set; }
    private float lastTime;
    private bool lastLoop;
    private bool playAfterPreprocess;
    private float lastSpeed = 1f;
    public float LastStartPreprocess { get; private set; }

    private RecRegion previousRegion;

    public IKbody Kinematic;

    public Vector3Reference unpairedPosition;
    public Vector3Reference unpairedPositionOffset;

    /// <summary>
    /// Set while a live actor reports 0 FPS; once frames resume, filter requirements are sent
    /// again.
    /// </summary>
    private bool needsStateRestore;
    private IFilterBeforeGizmo[] _gizmos;

    public List<string> BrainLabelNames { get; private set; } = new List<string>();
    
    /// <summary>
    /// Saved by PreprocessAllFilters and written back by PreprocessAllDone, separate from the
    /// lastTime and lastSpeed pair used by RestoreFromPreprocessing.
    /// </summary>
    private float preprocessAllRememberTime;
    private float preprocessAllRememberSpeed;
    
    /// <summary>
    /// Read by PrepareForPreprocessing: when true the zoom range is widened to the whole recording
    /// (0 to 1) for the pass.
    /// </summary>
    private bool fullScopePreprocess=true;

    public float LastEndPreprocess { get; private set; } = 1f;
    public FiltersDataSource filters {get;private set;}
    #endregion

    #region PROPERTIES

    public Filter[] CurrentFilters => filters.Data
      .Where(f => f.active && !f.removed)
      .ToArraySlow();

    #endregion

    /// <summary>
    /// Creates the data source in Awake so it exists before Start and the event handlers use it.
    /// </summary>
    private void Awake()
    {
      filters =   ScriptableObject.CreateInstance<FiltersDataSource>();
    }

    /// <summary>
    /// Playback actors listen for loop restarts; live actors add every filter currently enabled in
    /// LiveFiltersManager, which also pulls in their required filters.
    /// </summary>
    private void Start()
    {
      base.Start();

      Kinematic = new IKbody(this.GetComponentInParentPerformance<Animator>());
      playback = Actor.GetComponentInChildrenPerformance<RawPlayback>();
      if (Actor.isPlayback)
      {
        RawPlayback.OnStartLoop += NotifyStartLoop;
      }

      else
      {
        StoreWarehouse
          .Get<StoreDefaultLiveFilters>().Get();
        for (int i = 0; i < LiveFiltersManager.I.FilterStructs.Count; i++)
        {
          if (LiveFiltersManager.I.IsFilterEnabled(i))
          {
            AddFilter(LiveFiltersManager.I.FilterStructs[i]);
          }
        }
      }

      Actor.OnReserect += Actor_OnReserect;
      Actor.OnSetBodyModel += Actor_OnSetBodyModel;
      Actor.OnAcknowledgment += Actor_OnAcknowledgment;

      if (Actor.isLive)
      {
        Actor.calibrationPoseEvent += Actor_calibrationPoseEvent;
      }

      // The command logs the count and titles of active, non-removed filters; its command string
      // is refreshed with the actor name in every LateUpdate.
      _definition = new CommandDefinition("", () =>
      {
        var sb = new StringBuilder();
        sb.Append("Count: ").Append(filters.Data.Count(f => f.active && !f.removed));
        foreach (Filter f in filters)
        {
          if (!f.removed && f.active)
          {
            sb.Append(f.Title).Append(",");
          }
        }

        _commandLogs.Add(new StringValuable() { value = sb.ToString() });
      }, true, false);

      commandRegistry.Add(_definition);
    }

    private void Actor_calibrationPoseEvent(SmartsuitStudioActor actor, CalibrationPoseFrame frame)
    {
      filters.Data.ForeachAct(f =>
      {
        f.TriggerLiveActorTPose();
      });
    }


    private void Actor_OnAcknowledgment(IRequest request, byte cmd)
    {
      filters.Data
        .WhereAndAct(f => f.active && !f.removed,
          f => { f.POnCommandAck(request, cmd); });
    }

    private void Actor_OnSetBodyModel()
    {
      if (Actor.actorAlive && Actor.isPlayback)
      {
        StartCoroutine(OnSetBodyModel());
      }
    }

    /// <summary>
    /// Marks the first filter dirty and reruns all preprocessing, waiting frame by frame until
    /// Preprocessing clears, then resumes playback only if it was playing.
    /// </summary>
    private IEnumerator OnSetBodyModel()
    {
      if (filters.Count > 0)
      {
        filters.Data[0].MarkDirty(true);
      }

      PreprocessAllFilters(true);
      bool playing = RawPlayback.PlayingS;
      while (Preprocessing)
      {
        yield return null;
      }

      if (playing)
      {
        RawPlayback.PlayS();
      }
    }

    private void Actor_OnReserect()
    {
      needsStateRestore = false;
      // Each filter's suit requirements are requested again one frame later, because inAFrame is
      // true.
      filters.Data.ForeachAct(filter => { StartCoroutine(ApplyFilterRequirementsEnum(filter, true)); });
    }

    private void NotifyStartLoop()
    {
      filters.Data.ForeachAct(f => { f.OnStartLoop(); });
    }

    /// <summary>
    /// A live actor counts the frames received since start; playback uses the recording's frame
    /// count.
    /// </summary>
    public int TotalFrames => Actor.isLive ? frameCount : playback.Info.FramesCount;

    public float Duration => Actor.isLive ? timestamp : playback.Info.Duration;

    public float Timestamp => Mathf.Max(timestamp, 0f);

    /// <summary>
    /// Live actors always report 1; playback divides current time by recording duration, e.g. 5 s
    /// into a 20 s take gives 0.25.
    /// </summary>
    public float NormalizedTimestamp
    {
      get
      {
        if (Actor.isLive) return 1f;
        return playback.CurrentTime / RawPlayback.currentRecording.Duration;
      }
    }

    public int GetFilterIndex(Filter filter) => filters.IndexOf(filter);

    public int GetFilterCount() => filters.Count;

    public Filter GetFilterAtIndex(int index)
    {
      // Out-of-range indices return null instead of throwing.
      if (index < 0 || index >= filters.Count) return null;
      return filters.Data[index];
    }

    /// <summary>
    /// Removes the filter and the filters that depend on that filter (Rot filter needs Vel filter to work for example)
    /// </summary>
    public void RemoveFilter(Filter filter)
    {
      // LinkFilter attributes on the removed filter's type name other filter types that are
      // removed with it, one non-removed instance per link.
      LinkFilter[] linked = (LinkFilter[])filter.GetType().GetCustomAttributes(typeof(LinkFilter), true);
      RemoveSingleFilter(filter);
      foreach (LinkFilter link in linked)
      {
        Filter toRemove = filters.Data.FirstOrDefault(f => f.GetType() == link.filterType && !f.removed);
        if (toRemove != null) RemoveSingleFilter(toRemove);
      }
    }

    /// <summary>
    /// Soft removal: the filter stays in the list with removed set, so AddSingleFilter can later
    /// reuse the same instance.
    /// </summary>
    private static void RemoveSingleFilter(Filter filter)
    {
      Debug.LogWarning($"Removing filter {filter.Title}");
      
      filter.removed = true;
      filter.MarkDirty(true);
      filter.PRemove();
    }
    /// <summary>
    /// Adds a filter and adds the filters needed for it to work with (Rot filter needs Vel filter to work for example)
    /// </summary>
    public Filter AddFilter(FilterStruct f)
    {
      // Missing required filters are added first with AddSingleFilter, so only the RequireFilter
      // attributes on f.type are read here.
      RequireFilter[] dependencies = (RequireFilter[])f.type.GetCustomAttributes(typeof(RequireFilter), true);

      foreach (RequireFilter requirement in dependencies)
      {
        if (!FilterExists(requirement.filterType))
        {
          FilterStruct filter =
            LiveFiltersManager.I.FilterStructs.FirstOrDefault(rf => rf.type == requirement.filterType);
          AddSingleFilter(filter);
        }
      }

      return AddSingleFilter(f);
    }

    private bool FilterExists(System.Type type)
    {
      foreach (var filter in filters)
      {
        if (filter.GetType() == type && !filter.removed)
          return true;
      }

      return false;
    }

    private Filter AddSingleFilter(FilterStruct f)
    {
      // Matches any filter of the same type, including removed ones, and clears their removed flag
      // instead of creating a second instance.
      Filter filter = filters.Data.FirstOrDefault(curFilter => f.type == curFilter.GetType());

      if (!filter)
      {
        filter = CreateAndStartFilter(f);

        if (Actor.isPlayback)
          RawPlayback.currentMetaFile.filters.Add(filter);
      }

      filter.removed = false;

      // A nonzero Group makes filters mutually exclusive: every other filter sharing the group
      // goes through RemoveFilter, along with its linked filters.
      if (filter.Group != 0)
        filters.Data.WhereAndAct(curFilter => curFilter != filter && curFilter.Group == filter.Group, RemoveFilter);
      if (Actor.isPlayback)
        Save();

      filter.MarkDirty(true);
      // With inAFrame false the coroutine reaches ApplyFilterRequirements before StartCoroutine
      // returns, since it never yields.
      StartCoroutine(ApplyFilterRequirementsEnum(f, false));
      return filter;
    }

    private IEnumerator ApplyFilterRequirementsEnum(IFilterSetup f, bool inAFrame)
    {
      if (inAFrame)
      {
        yield return null;
      }

      ApplyFilterRequirements(f);
    }

    /// <summary>
    /// Only live, alive actors are affected; the actor is asked to switch body model or data mode
    /// only when its current state differs, and other enum values request nothing.
    /// </summary>
    private void ApplyFilterRequirements(IFilterSetup f)
    {
      if (Actor.isLive && Actor.actorAlive)
      {
        switch (f.RequirementBodyModel)
        {
          case FilterSuitBodyModelMode.BODY_MODEL:
            if (!Actor.CurrentState.isRunningBodyModel) Actor.RequestBodyData();
            break;
          case FilterSuitBodyModelMode.NO_BODY_MODEL:
            if (Actor.CurrentState.isRunningBodyModel) Actor.RequestNoBodyData();
            break;
        }

        switch (f.RequirementData)
        {
          case FilterSuitDataMode.FUSED_DATA:
            if (!Actor.CurrentState.isUsingFuseData) Actor.RequestFusedData();
            break;
          case FilterSuitDataMode.RAW_DATA:
            if (Actor.CurrentState.isUsingFuseData) Actor.RequestRawData();
            break;
        }
      }
    }

    public void Save()
    {
      if (Actor.isPlayback)
        StoreWarehouse
          .Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
    }

    /// <summary>
    /// Always-on filters are bound before the metafile's filters for this actor, and
    /// BindAndStartFilter drops any later filter whose type is already present.
    /// </summary>
    protected override void OnPlaybackFileLoaded()
    {
      if (!Actor.isPlayback) return;
      ClearFilters();
      StartAlwaysOnPlaybackFilters();
      StartNormalFilters();
    }

    private void StartAlwaysOnPlaybackFilters()
    {
      LiveFiltersManager.I.FilterStructs.WhereAndAct(fs => fs.AlwaysOnPlayback,
        fs => { BindAndStartFilter(fs.CreateFilter()); });
    }

    private void StartNormalFilters()
    {
      RawPlayback.currentMetaFile.filters.WhereAndAct(cf =>
        !cf.AlwaysOnPlayback && cf.actorName == Actor.HubID, BindAndStartFilter);
    }

    protected override void OnPlaybackFileUnloaded()
    {
      if (Actor.isPlayback)
      {
        ClearFilters();
      }
    }

    protected override void OnLiveFilterActivated(int index)
    {
      if (Actor.isLive) AddFilter(LiveFiltersManager.I.FilterStructs[index]);
    }

    private Filter CreateAndStartFilter(FilterStruct filterStruct)
    {
      var filter = filterStruct.CreateFilter();
      BindAndStartFilter(filter);
      return filter;
    }

    /// <summary>
    /// After adding, every filter is marked DirtyInjectable and the whole list is pulled out
    /// silently, sorted by Order and re-added, so one change notification covers the new order.
    /// </summary>
    private void BindAndStartFilter(Filter filter)
    {
      // when the filter is already registered, this is sometimes triggered because of autoloading etc.
      // We avoid double registering a filter here and return early.
      foreach (var f in filters.Data)
      {
        if (f.GetType() == filter.GetType()) return;
      }
      filter.actorName = Actor.HubID;

      filter.FilteredActor = this;
      filter.commandRegistry = commandRegistry;
      filters.Add(filter);
      foreach (var f in filters)
      {
        f.DirtyInjectable = true;
      }
      var ordering = new List<Filter>();
      ordering.AddRange(filters.DataList);
      foreach (var f in ordering)
      {
        filters.RemoveSilent(f);
      }

      ordering = ordering.OrderBySlow(x => x.Order).ToListSlow();
      filters.AddRange(ordering);
      filters.NotifyChangeIfNeeded();
      // PStart is handed to ExecuteAtEndOfFrame rather than called here, after the filter is bound
      // and sorted.
      ExecuteAtEndOfFrame(filter.PStart);
    }

    private void ClearFilters()
    {
      filters.Data.ForeachAct(f => { f.PDestroy(); });
      filters.Clear();
    }

    protected override void OnLiveFilterDeactivated(int index)
    {
      if (!Actor.isLive) return;
      // Unlike RemoveFilter this takes the filter out of the list and destroys it; the matches are
      // copied to a list first so removing from filters does not alter the sequence being
      // iterated.
      foreach (Filter filter in filters.Data.Where(f =>
        f.GetType() == LiveFiltersManager.I.FilterStructs[index].type).ToListSlow())
      {
        filters.Remove(filter);
        filter.PDestroy();
      }

      foreach (var f in filters)
      {
        f.DirtyInjectable = true;
      }
    }

    private IFilterBeforeGizmo[] Gizmos
    {
      // Resolved once from this GameObject's components and cached afterwards.
      get { return _gizmos ??= GetComponents<IFilterBeforeGizmo>(); }
    }

    #region FRAME MODIFIERS

    protected override void FrameReceived(ref global::Jalvorix.Smartsuit.Frame hub)
    {
      string key = Performance.StartMeasurement(nameof(FilteredActor) + "." + nameof(FrameReceived));
      // Live actors are filtered only when parented under a Bin; otherwise the else branch just
      // places the hips at a fixed spot.
      if (Actor.isPlayback || (Actor.Parent as Bin) != null)
      {
        CalculateTimestamp(ref hub);
        CalculateCurrentFrame(ref hub);
        bool gizmoSet = false;
        OnFilterBeforeFrameApplied?.Invoke(new FilterEventState
        {
          preprocessing = Preprocessing,
          currentFrame = currentFrame,
          currentTime = timestamp
        });
        // Filters run in list order; only the first active filter is handed to the gizmos, and a
        // filter that is still preprocessing stops the rest from seeing this frame.
        foreach (var filter in filters)
        {
          if (filter.active && !filter.removed)
          {
            if (!gizmoSet)
            {
              foreach (var gizmo in Gizmos)
              {
                gizmo.Do(filter);
              }

              gizmoSet = true;
            }

            filter.PAfterFrame(timestamp, currentFrame, hub);
            if (filter.Preprocessing) break;
          }
        }

        OnFilterAfterFrameApplied?.Invoke(new FilterEventState
        {
          preprocessing = Preprocessing,
          currentFrame = currentFrame,
          currentTime = timestamp
        });
        // With no active filter the gizmos are disposed instead.
        if (!gizmoSet)
        {
          foreach (var gizmo in Gizmos)
          {
            gizmo.Dispose();
          }
        }
        
        if (Actor.isLive)
        {
          Actor.FiltersApplied(ref hub);
        }
      }
      else
      {
        // Spreads actors along the offset by their index, e.g. index 2 sits at unpairedPosition
        // plus twice the offset.
        Actor.Bone(HumanBodyBones.Hips).position =
          unpairedPosition +
          (unpairedPositionOffset.Value * ActorsManager.I.GetActorIndex(Actor));
      }

      Performance.StopMeasurement(key);
    }

    private void Update()
    {
      SyncLooper();

      string key = Performance.StartMeasurement("filteredactor_fullupdate");
      if (Actor.actorAlive && Actor.isPlayback)
      {
        // Widgets are shown only for the actor selected in the filter panel when advanced playback
        // is on; every other playback actor hides all of its widgets.
        if (GetSetting<bool>(NorreNix.SolutionSettingsManager.Setting.studio_advanced_playback) &&
            Panel_FilterMaster.SelectedActor == this)
        {
          foreach (var f in filters)
          {
            if (!f.removed && f.active)
            {
              Performance.Measure("filteredactor_update", () => { f.PUpdate(); });
              Performance.Measure("filteredactor_widgets", () =>
              {
                if (f.ShowGizmo) f.ShowWidgets();
                else f.HideWidgets();
              });
            }
            else
            {
              f.HideWidgets();
            }
          }
        }
        else
        {
          filters.Data.ForeachAct(f => { f.HideWidgets(); });
        }
      }

      Performance.Measure("filteredactor_allwaysupdate", () =>
      {
        if (Actor.actorAlive)
        {
          // Runs for alive actors in both live and playback mode, regardless of selection.
          filters.Data.WhereAndAct(f => !f.removed && f.active, f => { f.PUpdateAlways(); });
        }
      });
      Performance.StopMeasurement(key);
    }


    /// <summary>
    /// Runs each Update for alive playback actors: a looper filter is added and saved when any
    /// region loops and none is active, removed and saved when no region loops.
    /// </summary>
    private void SyncLooper()
    {
      if (Actor.isLive || !Actor.actorAlive) return;
      bool requiresLooper = false;
      foreach (RecRegion region in RawPlayback.currentMetaFile.regions)
      {
        if (region.loop)
        {
          requiresLooper = true;
        }
      }

      Filter looper = filters.Data.FirstOrDefault(f => f.active && !f.removed && f is NorreNix.IRegionLooperFilter);
      if (requiresLooper && looper == null)
      {
        var structLooper = LiveFiltersManager.I.FilterStructs.FirstOrDefault(f => f.Title == "Looper");
        // Adding the looper depends on a filter struct titled exactly "Looper"; without it every
        // Update for a looping recording throws.
        if (structLooper == null)
          throw new UnityException("Looper filter could not found, no filter called Looper in filter structs");
        AddFilter(structLooper);
        Save();
      }
      else if (!requiresLooper && looper != null)
      {
        RemoveFilter(looper);
        Save();
      }
    }
    #endregion

    #region GUI

    private void OnGUI()
    {
      if (Actor.actorAlive)
        filters.Data.WhereAndAct(f => !f.removed && f.active, f => { f.POnGUI(); });
    }

    private void LateUpdate()
    {
      // PLateUpdate runs for the selected playback actor under advanced playback, or for a live
      // actor that is recordable.
      if (Actor.actorAlive && Actor.isPlayback && GetSetting<bool>(NorreNix.SolutionSettingsManager.Setting.studio_advanced_playback) &&
          Panel_FilterMaster.SelectedActor == this)
      {
        filters.Data.WhereAndAct(f => !f.removed && f.active, f => { f.PLateUpdate(); });
      }
      else if (Actor.actorAlive && Actor.isLive && Actor.Recordable)
      {
        filters.Data.WhereAndAct(f => !f.removed && f.active, f => { f.PLateUpdate(); });
      }

      CopySettingsFromDummyLive();
      CheckAndCallStateUpdateIfRequired();
      if (_definition != null)
        _definition.commandString = "Filters " + Actor.name + " list";
    }

    /// <summary>
    /// The flag is recomputed after the check, so requirements are resent on the first LateUpdate
    /// where FPS is above 0 after one where it was 0, for every filter in the list.
    /// </summary>
    private void CheckAndCallStateUpdateIfRequired()
    {
      if (needsStateRestore && Actor.FPS > 0f)
      {
        needsStateRestore = false;
        if (Actor.actorAlive && Actor.isLive)
        {
          filters.Data.ForeachAct(ApplyFilterRequirements);
        }
      }

      needsStateRestore = Actor.actorAlive && Actor.isLive && Actor.FPS == 0f;
    }

    /// <summary>
    /// Every LateUpdate each live filter's reflected Fields are overwritten with its type's dummy
    /// values, so settings are edited through the dummy; a filter with no dummy throws.
    /// </summary>
    private void CopySettingsFromDummyLive()
    {
      if (Actor.isLive)
      {
        foreach (var filter in filters)
        {
          var dummy = LiveFiltersManager.I.GetDummy(filter.GetType());

          if (!dummy) throw new UnityException("Failed to find dummy for filter " + filter.GetType().Name);
          filter.Fields.ForEach((field) => { field.info.SetValue(filter, field.info.GetValue(dummy)); });
        }
      }
    }
    #endregion

    #region HELPER

    /// <summary>
    /// When the hub clock drops by more than 2, the offset keeps time continuous: at timestamp 100
    /// with previous hub 100, a new hub value of 3 sets the offset to 97, giving 97 + 3 = 100.
    /// </summary>
    private void CalculateTimestamp(ref global::Jalvorix.Smartsuit.Frame hub)
    {
      if (Actor.isLive)
      {
        if (previousTimestamp - hub.timestamp > 2f)
        {
          accumulatedTimestamp = timestamp - hub.timestamp;
        }

        timestamp = accumulatedTimestamp + hub.timestamp;
        previousTimestamp = hub.timestamp;
      }
      else
      {
        timestamp = hub.state.playbackTime;
      }
    }

    private void CalculateCurrentFrame(ref global::Jalvorix.Smartsuit.Frame hub)
    {
      if (Actor.isLive)
      {
        // Live frame indices start at 0 and count frames received so far.
        currentFrame = frameCount;
        frameCount++;
      }
      else
      {
        currentFrame = hub.state.currentFrame;
      }
    }

    #endregion

    /// <summary>
    /// Playback only; live actors throw. Preprocessing is set only when at least one filter exists,
    /// and the pass is started through the first filter.
    /// </summary>
    public void PreprocessAllFilters(bool fullScope = true)
    {
      preprocessAllRememberTime = RawPlayback.S_CurrentTime;
      preprocessAllRememberSpeed = RawPlayback.PlaybackSpeedS;
      fullScopePreprocess = fullScope;
      if (Actor.isPlayback)
      {
        if (filters.Count > 0)
        {
          Preprocessing = true;
          filters.Data[0].RunPreprocessAll();
        }
      }
      else
      {
        throw new FilteredActorException("Can't preprocess filters for live characters");
      }
    }

    public bool HasFilter(System.Type type)
    {
      return filters.DataList.Count(f => f.GetType() == type && !f.removed) > 0;
    }

    /// <summary>
    /// Saves the zoom range, time, loop flag, speed and region for RestoreFromPreprocessing;
    /// full-scope passes then widen zoom to the whole recording.
    /// </summary>
    public void PrepareForPreprocessing()
    {
      OnPrepareForPreprocess.Raise();
      preparedForPreprocessing = true;
      Preprocessing = true;
      LastStartPreprocess = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
      LastEndPreprocess = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
      lastTime = RawPlayback.S_CurrentTime;
      lastLoop = RawPlayback.LoopS;
      lastSpeed = playbackSpeed.Value;
      previousRegion = RawPlayback.region;
      if (fullScopePreprocess)
      {
        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
      }
    }

    /// <summary>
    /// Does nothing unless PrepareForPreprocessing ran since the last restore; after restoring it
    /// seeks back to the saved time, pauses and raises OnPreprocessDone.
    /// </summary>
    public void RestoreFromPreprocessing()
    {
      if (preparedForPreprocessing)
      {
        preparedForPreprocessing = false;
        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, LastStartPreprocess);
        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, LastEndPreprocess);
        RawPlayback.region = previousRegion;
        RawPlayback.LoopS = lastLoop;
        playbackSpeed.Value = lastSpeed;
        RawPlayback.GoToS(lastTime);
        RawPlayback.PauseS();
        OnPreprocessDone.Raise();
        Preprocessing = false;
      }
    }

    /// <summary>
    /// Restores only the time and speed saved by PreprocessAllFilters.
    /// </summary>
    public void PreprocessAllDone()
    {
      Preprocessing = false;
      RawPlayback.GoToS(preprocessAllRememberTime);
      RawPlayback.PlaybackSpeedS = preprocessAllRememberSpeed;
    }

    /// <summary>
    /// Stamps every filter with this actor's HubID, then appends only Persisted filters to the
    /// active recording's metafile before saving it.
    /// </summary>
    public void SaveLiveMetaFile()
    {
      if (Actor.isLive && Actor.actorAlive)
      {
        filters.DataList.ForeachAct(f => f.actorName = Actor.HubID);

        var meta = StoreWarehouse.Get<StoreRecMetaFile>().Load(activeRecording.Value.MetafilePath);

        filters.DataList.WhereAndAct(f => f.Persisted, f => meta.filters.Add(f));

        StoreWarehouse.Get<StoreRecMetaFile>().Save(activeRecording.Value.MetafilePath, meta);
      }
    }

    protected override void OnAcknowledgementReceived(IRequest request, byte cmd)
    {
      if (cmd == 100 && Actor.isLive)
      {
        foreach (Filter filter in filters)
        {
          try
          {
            Debug.Log("Calling onliveactorreset for " + name);
            // Each filter's OnLiveActorReset is scheduled 0.15 s later rather than called right
            // away.
            StartCoroutine(ExecuteAfterSeconds(0.15f, () =>
            {
              filter.OnLiveActorReset();
            }));
          }
          catch (System.Exception ex)
          {
            Debug.LogError($"Filter {filter.Title} failed to process the OnLiveActorReset:{ex.Message}\n{ex.StackTrace}");
          }
        }
      }
    }

    /// <summary>
    /// A zero delay waits one frame instead of a WaitForSeconds.
    /// </summary>
    private static IEnumerator ExecuteAfterSeconds(float seconds, System.Action act)
    {
      if (seconds == 0)
      {
        yield return null;
      }
      else
      {
        yield return new WaitForSeconds(seconds);
      }

      act();
    }

    /// <summary>
    /// Snapshot passed to the before and after frame events, giving preprocessing state, frame
    /// index and timestamp.
    /// </summary>
    [System.Serializable]
    public struct FilterEventState
    {
      public bool preprocessing;
      public int currentFrame;
      public float currentTime;
    }
  }

  /// <summary>
  /// Thrown by PreprocessAllFilters when it is called for a live actor.
  /// </summary>
  public class FilteredActorException : System.Exception
  {
    public FilteredActorException()
    {
    }

    public FilteredActorException(string message)
      : base(message)
    {
    }

    public FilteredActorException(string message, System.Exception inner)
      : base(message, inner)
    {
    }
  }

  public class FilterException : System.Exception
  {
    public FilterException()
    {
    }

    public FilterException(string message)
      : base(message)
    {
    }

    public FilterException(string message, System.Exception inner)
      : base(message, inner)
    {
    }
  }
}
