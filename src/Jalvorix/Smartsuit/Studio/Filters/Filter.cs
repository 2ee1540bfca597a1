/*
 * Base class for the processing stages attached to an actor: each instance owns one or more weight
 * curves over normalized time 0..1 and looks up its sibling stages through FilteredActor by list
 * index. Public methods prefixed with P are entry points that wrap protected virtual hooks, and
 * the order the host calls them matters: PBeforeFrame stores the time, then PAfterFrame injects
 * dependencies when flagged, runs PStart once, fires T-pose hooks and finally AfterFrame.
 * Parameters and actions are found by reflection over FilterParam fields and FilterFunc methods,
 * while members marked InjectFilter are filled with the first matching sibling. Preprocessing
 * replays the whole recording at high speed: RunPreprocessAll walks the actor's dirty filters one
 * at a time, and each finishes when the playback reports its loop end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Drawing;
using NorreNix;
using Jalvorix.UI;
using Sirenix.OdinInspector;
using Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.Profiling;
using Random = NorreNix.Random;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    [FilterClass("Filter", true, 999, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE, false,false,false,false)]
    public abstract class Filter : RelativeBrushNull, IDatabaseType, IFilterSetup, IValuable
    {
        #region customVariables

        /// <summary>
        /// Shared by every filter instance: CopyKeys stores a reference to the source filter, and
        /// PasteKeys reads that filter's keys only when it runs, so edits made to the source in
        /// between are included in the paste.
        /// </summary>
        public static Filter ToCopy;        
        
        public string actorName;
        /// <summary>
        /// Filters with this flag set are skipped by GetFiltersWithSupport, GetFilterOfType, and
        /// the preprocessing loop in RunPreprocessEnum.
        /// </summary>
        public bool removed = false;
        public int order;

        /// <summary>
        /// Backing flag for ShowGizmo; the setter writes it directly on sibling filters to clear
        /// it.
        /// </summary>
        private bool _showGizmo;
        public long LastFramePerformance { get; private set; }


        #endregion

        #region filterEvents
        public delegate void OnFilterEvent();
        /// <summary>
        /// Raised by NotifyChange, which ResetCurves and FinishPreprocessing call after they
        /// rebuild curves.
        /// </summary>
        public event OnFilterEvent OnChange;
        
        /// <summary>
        /// Raised as the last event of FinishPreprocessing, after the actor has been restored and,
        /// for playback, saved.
        /// </summary>
        public event OnFilterEvent OnPreprocessed;
        /// <summary>
        /// Set to true only by StartPreprocessing on playback actors and cleared by
        /// FinishPreprocessing; RunPreprocessEnum polls it every frame to know when this filter is
        /// done.
        /// </summary>
        public bool Preprocessing { get; protected set; } = false;
        #endregion

        #region class dependent thins
        public Guid Guid { get; set; }
        public int Version { get; set; }
        
        /// <summary>
        /// Last pose passed to OnTPoseFrame on a playback frame other than 0, so a pose is
        /// announced once and not on every frame that falls after it.
        /// </summary>
        private CalibrationPoseFrame _previousPose;
        /// <summary>
        /// Updated by TriggerTPoseIfAny during playback and by TriggerLiveActorTPose for live
        /// actors.
        /// </summary>
        protected CalibrationPoseFrame CurrentTPose { get; set; }
        
        //store all curves here when they are rebuild in the object called NotifyChange
        public List<StudioCurve> curves;

        /// <summary>
        /// Current time
        /// </summary>
        /// <returns>Time in seconds</returns>
        protected float Time { get; set; }
        
        /// <summary>
        /// Live actors always report 1; playback divides Time by the recording duration, so Time 5
        /// s in a 20 s recording gives 0.25.
        /// </summary>
        protected float NormalizedTime
        {
            get
            {
                return FilteredActor.Actor.isLive ? 1.0f : Time / RawPlayback.currentRecording.Duration;
            }
        }

        protected int ActorIndex => ActorsManager.I.GetActorIndex(FilteredActor.Actor);

        /// <summary>
        /// Uses the colour of curve 0, so multi-curve filters show their first curve's colour.
        /// </summary>
        public Color FilterColor => GetCurveColor(0);

        /// <summary>
        /// Live actors always map to frame 0. Playback converts seconds to a frame index and clamps
        /// it into [0, FramesCount - 1], so with 100 frames a time past the end lands on frame 99
        /// and a negative time on frame 0.
        /// </summary>
        public int GetFrameByRealTime(float time)
        {
            if (FilteredActor.Actor.isLive)
            {
                return 0;
            }


            return Mathf.Clamp(RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).GetFrameByTime(time),
                0, RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).FramesCount - 1);
        }

        /// <summary>
        /// Scales the relative value by the recording duration before the real-time lookup, so 0.5
        /// of a 20 s recording becomes 10 s.
        /// </summary>
        public int GetFrameByRelativeTime(float relativeTime)
        {
            if (FilteredActor.Actor.isLive)
            {
                return 0;
            }

            return GetFrameByRealTime(RawPlayback.currentRecording.Duration * relativeTime);
        }

        /// <summary>
        /// Current frame
        /// </summary>
        protected int CurrentFrame { get; set; }
        
        /// <summary>
        /// This is the master filter object that tells many things about the filter
        /// To add information to it, create a new class that implements IFilterSetup
        /// And add all the info you need. Then add the FilterClassSetup (Attribute) to your Filter class!
        /// Enjoy!
        /// </summary>
        private IFilterSetup Setup { get; set; }
        /// <summary>
        /// Each of these properties forwards to Setup, which stays null until InjectSetup runs;
        /// reading any of them before that throws a NullReferenceException.
        /// </summary>
        public string Title => Setup.Title;
        public int Order => Setup.Order;
        public FilterGroup Group => Setup.Group;
        
        public bool DisplayInStudio => Setup.DisplayInStudio;
        public bool Hidden => Setup.Hidden;
        public bool HiddenLive => Setup.HiddenLive;
        public bool AlwaysOnLive => Setup.AlwaysOnLive;
        public bool AlwaysOnPlayback => Setup.AlwaysOnPlayback;
        public bool Persisted => Setup.Persisted;
        public bool Requires8G => Setup.Requires8G;
        public string Description => Setup.Description;
        public bool LockedOnLive => Setup.LockedOnLive;
        /// <summary>
        /// Supports live tells you if this can be applied on live happening also on the time of creation
        /// it's a filter that's created. If this is false and the filter gets added when using live 
        /// the filter won't work.
        /// </summary>
        public bool SupportsLive => Setup.SupportsLive;
        public FilterSuitBodyModelMode RequirementBodyModel => Setup.RequirementBodyModel;
        public FilterSuitDataMode RequirementData => Setup.RequirementData;

        /// <summary>
        /// Cache for Fields; built on first access and never rebuilt afterwards.
        /// </summary>
        private List<FilterField> _fields { get; set; }

        /// <summary>
        /// Built once from GetType().GetFields(), which returns public fields only. One FilterField
        /// is added per FilterParam attribute, so a field carrying two such attributes is listed
        /// twice.
        /// </summary>
        public List<FilterField> Fields
        {
            get
            {
                if (_fields == null)
                {
                    Type type = GetType();
                    _fields = new List<FilterField>();
                    foreach (FieldInfo prop in type.GetFields().Where(prop => prop.IsDefined(typeof(FilterParam), true))) 
                    {
                        FilterParam[] attrs = (FilterParam[])prop.GetCustomAttributes(typeof(FilterParam), inherit: true);
                        RequiresFilter[] requirements = (RequiresFilter[])prop.GetCustomAttributes(typeof(RequiresFilter), inherit: true);
                        foreach (var filterParam in attrs)
                        {
                            // Outside the editor, parameters flagged EditorOnly are left out of
                            // the list entirely.
                            if (!Application.isEditor && filterParam.EditorOnly)
                            {
                                continue;
                            }
                            _fields.Add(new FilterField { info = prop,attr = filterParam, requirements = requirements });
                        }
                    }
                }
                return _fields;
            }
        }

        private List<FilterMethod> _methods { get; set; }
        /// <summary>
        /// Built once from the public methods of the runtime type, inherited ones included, so the
        /// base actions Reset, Copy Keys, Paste Keys and the graph toggles appear on every
        /// subclass. Entries are deduplicated by Title: the first method found with a given title
        /// is kept and later ones with the same title are dropped.
        /// </summary>
        public List<FilterMethod> Methods
        {
            get
            {
                if (_methods == null)
                {
                    Type type = GetType();
                    _methods = new List<FilterMethod>();
                    
                    foreach (MethodInfo prop in type.GetMethods().Where(prop => prop.IsDefined(typeof(FilterFunc), true))) 
                    {
                        FilterFunc[] attrs = (FilterFunc[])prop.GetCustomAttributes(typeof(FilterFunc), inherit: true);
                        // IsDefined and GetCustomAttributes use inherit: true, so an override of
                        // an attributed base method, such as ResetCurves, still carries the base
                        // FilterFunc.
                        RequiresFilter[] requirements = (RequiresFilter[]) prop.GetCustomAttributes(typeof(RequiresFilter), inherit: true);
                        foreach (var filterFunc in attrs)
                        {
                            if (!Application.isEditor && filterFunc.EditorOnly)
                            {
                                continue;
                            }

                            //check if method has been added already
                            if (!MethodExists(filterFunc.Title))
                            {
                                _methods.Add(new FilterMethod { attr = filterFunc, info = prop, requirements = requirements });
                            }
                        }
                    }
                }

                // Linear scan over the methods already collected; it compares titles only, not
                // signatures.
                bool MethodExists(string title)
                {
                    foreach (FilterMethod m in _methods)
                    {
                        if (m.attr.Title == title)
                        {
                            return true;
                        }
                    }

                    return false;
                }
                
                return _methods;
            }
        }

        public int TotalFrames => FilteredActor.TotalFrames;

        public float Duration => FilteredActor.Duration;

        /// <summary>
        /// Position of this filter in the actor's list; MarkDirty starts from it, so order in the
        /// list decides which filters are marked downstream.
        /// </summary>
        public int FilterIndex => FilteredActor.GetFilterIndex(this);
        public int FilterCount => FilteredActor.GetFilterCount();

        public Filter FilterAt(int index)
        {
            return FilteredActor.GetFilterAtIndex(index);
        }

        
        public CommandRegistry commandRegistry { get; set; }
        
        /// <summary>
        /// Filtered actor instance that contains this filter.
        /// You can use this to access many values, including the Actor etc.
        /// having access to all information like regions and that stuff
        /// really very convenient.
        /// </summary>
        public FilteredActor FilteredActor { get; set; }
        public virtual void OnFilterEnabled()
        {
            Debug.Log("Filter enabled");
        }

        public virtual void OnFilterDisabled()
        {
            Debug.Log("Filter disabled");
        }

        #endregion
        
        #region filterProperties
        /// <summary>
        /// Passed to every StudioCurve this class creates. Like CurveCount and GetCurveColor, it is
        /// read inside the base constructor, before a subclass constructor body runs, so overrides
        /// must not depend on values that the subclass constructor body assigns.
        /// </summary>
        public virtual bool UseWholeKeys => false;
        /// <summary>
        /// Whether this filter needs preprocessing to be constructed.
        /// This is for example needed for filters who's weight depends on the smartsuit movement.
        /// </summary>
        public virtual bool IsPreprocessable => true;
        /// <summary>
        /// Number of weight curves. You can use Weight(time, curveIndex) in order to
        /// get the weight for any of the curves.
        /// </summary>
        public virtual int CurveCount => 1;
        
        /// <summary>
        /// Color of the i-th curve.
        /// </summary>
        /// <param name="i">index of the curve to get the color of. Should be 0 if the filter has only one curve. Since this is not abstract, make sure you implement this method - this can be a variable Color you save in your filter, for example</param>
        /// <returns>Color of the i-th curve</returns>
        public virtual Color GetCurveColor(int i)
        {
            return Color.white;
        }

        /// <summary>
        /// Name of the i-th curve.
        /// </summary>
        /// <param name="i">index of the curve to get the name of. Should be 0 if the filter has only one curve. Since this is not abstract, make sure you implement this method - this can be the title of your filter, for example</param>
        /// <returns>Name of the i-th curve</returns>
        public virtual string GetCurveName(int i)
        {
            return "";
        }

        public virtual bool IsCurveBrainLabel(int curve)
        {
            return false;
        }

        /// <summary>
        /// The label name joins Title and the curve name with an underscore, and its value is this
        /// curve's weight at NormalizedTime, which is 1 for live actors.
        /// </summary>
        public virtual BrainLabel CurveBrainLabelForCurrentFrame(int curve)
        {
            return new BrainLabel { name = Title + "_" + GetCurveName(curve), value = Weight(NormalizedTime, curve) };
        }

        /// <summary>
        /// The base versions of InputTitles, InputValues and PredictionValues return empty arrays,
        /// so a filter that does not override them reports no entries.
        /// </summary>
        public virtual string[] InputTitles()
        {
            return new string[0];
        }

        public virtual float[] InputValues()
        {
            return new float[0];
        }

        public virtual float[] PredictionValues()
        {
            return new float[0];
        }

        public virtual RectOffset Padding(int curveIndex)
        {
            // RectOffset takes left, right, top, bottom, so the default adds 5 above and below
            // each curve and nothing at the sides.
            return new RectOffset(0, 0, 5, 5);
        }

        public virtual bool IsCurveActive(int curveIndex)
        {
            return true;
        }

        public virtual string GetDebugMessage()
        {
            return "This is a debug messaage, \noverride GetDebugMessage in your filter to add your own text here, yeeeiii.";
        }

        /// <summary>
        /// Playback only: converts the time to a frame index, clamps it into the recording's frame
        /// range and reads the stored hip position. Live actors get a FilterException.
        /// </summary>
        protected Vector3 HipPositionOriginal(float realtime)
        {
            if (FilteredActor.Actor.isPlayback)
            {
                SSRInfo sData = RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID);
                int frame = sData.GetFrameByTime(realtime);
                frame = Mathf.Clamp(frame, 0, RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).FramesCount - 1);
                return sData.hipPositions[frame];
            }
            
            throw new FilterException("Can't get original hip position for live Smartsuit. Behave yourself!");

        }
        
        /// <summary>
        /// Returns the hip start position stored in the recording info; live actors get a
        /// FilterException.
        /// </summary>
        protected Vector3 HipPositionFirstFrame()
        {
            if (FilteredActor.Actor.isPlayback)
            {
                return RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).HipStartPosition;
            }
            
            throw new FilterException("Can't get start hip position for live Smartsuit. Behave yourself!");
        }
        
        /// <summary>
        /// Returns the hip start rotation stored in the recording info; live actors get a
        /// FilterException.
        /// </summary>
        protected Quaternion HipRotationFirstFrame()
        {
            if (FilteredActor.Actor.isPlayback)
            {
                return RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).HipStartRotation;
            }
            
            throw new FilterException("Can't get start hip rotation for live Smartsuit. Behave yourself!");
        }

        /// <summary>
        /// Live actors throw. Playback finds the sample index for the time with an approximate
        /// binary search and hands that sample, its successor and the time to VRTransform.Lerp;
        /// when the found sample is the last one, it is returned unchanged.
        /// </summary>
        protected SSRInfo.VRTransform VRControllersAt(float time)
        {
            if (FilteredActor.Actor.isLive)
            {
                throw new UnityException("Can't do that for live actors. I'm sorry.");
            }

            var vrData = RawPlayback.currentRecording.VrData;
            int index = SearchUtils.FindIndexApproximateBinarySearch<SSRInfo.VRTransform>(vrData, time);
            int next = index + 1;

            if (next < vrData.Count)
            {
                return SSRInfo.VRTransform.Lerp(vrData[index], vrData[next], time);
            }

            return vrData[index];
        }

        /// <summary>
        /// Live actors read the current controller transforms from VRInput. Playback interpolates
        /// at the current Time when VR samples exist, and otherwise returns a default VRTransform.
        /// </summary>
        protected SSRInfo.VRTransform VRControllers
        {
            get
            {
                if (FilteredActor.Actor.isLive)
                {
                    return VRInput.GetTransform(true);
                }

                if (RawPlayback.currentRecording.VrData.Count > 0)
                {
                    return RawPlayback.currentRecording.GetVRTransformsAtLerp(Time);
                }

                return new SSRInfo.VRTransform();
            }
        }

        /// <summary>
        /// Playback maps the time to a clamped frame, then divides that frame's sData entry by the
        /// recording info's Duration. Live actors get NormalizedTime, which is always 1.
        /// </summary>
        public float GetSnapTime(float realtime)
        {
            if (FilteredActor.Actor.isPlayback)
            {
                SSRInfo sData = RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID);
            
                //get frame by time to get index
                int frame = sData.GetFrameByTime(realtime); 
                
                //protect!
                frame = Mathf.Clamp(frame, 0, RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).FramesCount - 1);

                return sData.sData[frame] / sData.Duration;
            }

            return NormalizedTime;
        }

        /// <summary>
        /// Get Filter with interface Supports!
        /// </summary>
        /// <typeparam name="T">Generic interface type</typeparam>
        /// <returns>First filter found of this type</returns>
        public T GetFilterWithSupport<T>() where T : IFilterFeatures
        {
            // Returns the first match in list order, or default(T), which is null for interfaces,
            // when no filter matches.
            return GetFiltersWithSupport<T>().FirstOrDefault();
        }
        
        /// <summary>
        /// Get all filters of generic type
        /// </summary>
        /// <typeparam name="T">Generic interface type</typeparam>
        /// <returns>Array of filter instances of given type</returns>
        public T[] GetFiltersWithSupport<T>() where T : IFilterFeatures
        {
            // Matches only interfaces that the runtime type implements, including inherited ones,
            // so passing a class type never matches. This filter is included when it qualifies.
            // The cast goes through object because T is not constrained to Filter.
            Type selectType = typeof(T);
            List<T> filters = new List<T>();
            
            for (int i = 0; i < FilterCount; i++)
            {
                var f = FilterAt(i);
                
                if (f.GetType().GetInterfaces().Contains(selectType) && !f.removed)
                {
                    filters.Add((T) (object) f);
                }
            }

            return filters.ToArray();
        }
        
        /// <summary>
        /// Get Filter with interface Supports!
        /// </summary>
        /// <param name="type">Interface type</param>
        /// <returns>First filter found of this type</returns>
        public object GetFilterWithSupport(Type type)
        {
            // Non-generic form used by InjectDependencies; it returns null when no filter
            // implements the type.
            return GetFiltersWithSupport(type).FirstOrDefault();
        }
        
        /// <summary>
        /// Get all filters of given interface type
        /// </summary>
        /// <param name="type">Interface type</param>
        /// <returns>Array of filter instances of given type</returns>
        public IReadOnlyList<object> GetFiltersWithSupport(Type type)
        {
            // Same interface test and removed check as the generic version, but the results are
            // returned as plain objects.
            List<object> filters = new List<object>();

            for (int i = 0; i < FilterCount; i++)
            {
                var f = FilterAt(i);

                if (f.GetType().GetInterfaces().Contains(type) && !f.removed)
                {
                    filters.Add(f);
                }
            }

            return filters;
        }

        public T GetFilterOfType<T>() where T : Filter
        {
            // The direct cast is safe because GetFilterOfType returns either null or an instance
            // whose runtime type equals T exactly.
            return (T) GetFilterOfType(typeof(T));
        }
        
        /// <summary>
        /// Requires an exact runtime type match, so subclasses of the requested type are not
        /// returned; it returns null when nothing matches.
        /// </summary>
        public Filter GetFilterOfType(Type type)
        {
            for (int i = 0; i < FilterCount; i++)
            {
                var f = FilterAt(i); 
                if (f.GetType() == type && !f.removed)
                {
                    return f;
                }
            }

            return null;
        }

        /// <summary>
        /// Also matches on exact runtime type, so instances of subclasses of T are not included.
        /// </summary>
        public IReadOnlyList<T> GetFiltersOfType<T>() where T : Filter
        {
            List<T> filters = new List<T>();

            for (int i = 0; i < FilterCount; i++)
            {
                var f = FilterAt(i);
                if (f.GetType() == typeof(T))
                {
                    filters.Add((T) f);
                }
            }

            return filters;
        }

        [Obsolete("Use Dirty")]
        protected bool _dirty { get; private set; }

        /// <summary>
        /// Both accessors are gated by IsPreprocessable: on a filter that cannot preprocess,
        /// assigning true stores false and the getter still returns false.
        /// </summary>
        [Obsolete("Use MarkDirty instead to mark it set dirty, but access it normally from here, it's all good.")]
        public bool Dirty
        {
            get => IsPreprocessable && _dirty;
            set => _dirty = IsPreprocessable && value;
        }
        
        /// <summary>
        /// Evaluates to null when FilteredActor is null, instead of throwing.
        /// </summary>
        public Animator Animator => FilteredActor?.GetComponentPerformance<Animator>();

        #endregion

        #region otherThings

        /// <summary>
        /// Marks this filter, and every filter after it in the actor's list, dirty; the next
        /// RunPreprocessAll then reprocesses all of them. For a filter at index 2 of 5 with
        /// includeSelf false, filters 3 and 4 are marked. The actor is saved afterwards.
        /// </summary>
        public void MarkDirty(bool includeSelf = true)
        {
            for (int i = FilterIndex + (includeSelf ? 0 : 1); i < FilterCount; i++)
            {
                FilterAt(i).Dirty = true;
            }

            Save();
        }

        protected virtual void FilterChanged(Filter filter)
        {
            
        }
        
        /// <summary>
        /// Injects the setup that takes all the filter information
        /// only executed once by factory
        /// </summary>
        /// <param name="setup"></param>
        public void InjectSetup(IFilterSetup setup)
        {
            // Setup has a private setter, so this method is the only way to assign it; every
            // Setup-backed property depends on it.
            Setup = setup;
        }
        
        #endregion
        
        
        public bool active = true;
        

        /// <summary>
        /// Builds CurveCount curves, each with keys at time 0 and 1 of value 1, so a new filter
        /// applies full weight everywhere. Assigning Dirty here also runs the virtual
        /// IsPreprocessable check.
        /// </summary>
        public Filter()
        {
            Preprocessing = false;
            Dirty = true;

            curves = new List<StudioCurve>();

            //build curves based on curve count
            for (int i = 0; i < CurveCount; i++)
            {
                curves.Add(new StudioCurve(UseWholeKeys, GetCurveColor(i)));
                curves[i].Add
                (
                    new BezierFrame
                    {
                        time = 0,
                        value = 1,
                    }
                );

                curves[i].Add
                (
                    new BezierFrame
                    {
                        time = 1,
                        value = 1,
                    }
                );
            }

            // Awake is called from inside the base constructor, so overrides run before any
            // subclass constructor body.
            Awake();
        }
        
        /// <summary>
        /// Get the value of the weight curve at the time given.
        /// </summary>
        /// <param name="normalizedTime">Normalized time [0, 1] between start and end of the recording (or region, if there).</param>
        /// <param name="curveIndex">Index of the curve to get, if the filter has more than one curve.</param>
        /// <returns>Weight (value of the curve).</returns>
        public float Weight(float normalizedTime, int curveIndex = 0)
        {
            // Any index at or past curves.Count logs a warning and yields weight 0 instead of
            // throwing.
            if (curveIndex >= curves.Count)
            {
                Debug.LogWarning("You are trying to access a curve out of index. Behave yourself.");
                return 0.0f;
            }

            return (curves[curveIndex].Evaluate(normalizedTime));
        }
        
        /// <summary>
        /// Change the value of the weight curve at the time given.
        /// </summary>
        /// <param name="normalizedTime">Normalized time [0, 1] between start and end of the recording (or region, if there).</param>
        /// <param name="value">New value of the curve.</param>
        /// <param name="curveIndex">Index of the curve to change, if the filter has more than one curve.</param>
        public void Weight(float normalizedTime, float value, int curveIndex = 0)
        {
            // Adds a key without calling NotifyChange or Save; callers that need widgets refreshed
            // or data persisted must do that themselves.
            curves[curveIndex].Add(new BezierFrame { time = normalizedTime, value = value });
        }

        /// <summary>
        /// Notify to filter widgets and redraw them using the new curves.
        /// </summary>
        public void NotifyChange()
        {
            OnChange?.Invoke();
        }

        public void PUpdatedFromWidgets()
        {
            UpdatedFromWidgets();
        }
        
        /// <summary>
        /// This is called when a value from a widget gets updated.
        /// This could be Drag, Slider or UnityTransform widget.
        /// If you override this methid you can also use the value
        /// the widget has. Use it to negotiate values between
        /// the widget values and your filter, for example.
        /// </summary>
        protected virtual void UpdatedFromWidgets()
        {
            
        }

        /// <summary>
        /// Playback actors persist through FilteredActor.Save; live actors hand this filter alone
        /// to LiveFiltersManager.
        /// </summary>
        public void Save(  )
        {
            if (FilteredActor.Actor.isPlayback)
            {
                FilteredActor.Save();
            }
            else
            {
                LiveFiltersManager.I.SaveLiveFilter(this);
            }
        }
        
        /// <summary>
        /// Leaves the curve with exactly two keys, at time 0 and 1. With the default arguments the
        /// curve becomes a flat zero weight.
        /// </summary>
        protected void ClearKeys(float startValue = 0.0f, float endValue = 0.0f, int curveIndex = 0)
        {
            curves[curveIndex].Clear();
            curves[curveIndex].Add(new BezierFrame { time = 0, value = startValue });
            curves[curveIndex].Add(new BezierFrame { time = 1, value = endValue});
        }

        /// <summary>
        /// Resets every curve to a constant weight of 1. The loop runs to CurveCount, so the curves
        /// list must have at least that many entries, which SanitizeInstance ensures once PStart
        /// has run.
        /// </summary>
        protected void ClearCurves()
        {
            for (int i = 0; i < CurveCount; i++)
            {
                ClearKeys(1,1,i);
            }
        }
        
        /// <summary>
        /// Processes all of the actor's filters, not only this one, in list order. Each dirty,
        /// preprocessable, non-removed filter is started, then the coroutine yields a frame at a
        /// time while its Preprocessing flag is true, so the next filter starts only after the
        /// previous one has finished. A live actor never sets the flag, so there is no wait.
        /// </summary>
        private IEnumerator RunPreprocessEnum()
        {
            CurrentlyPreprocessing = true;
            
            for (int i = 0; i < FilterCount; i++)
            {
                var filter = FilterAt(i);

                if (filter.IsPreprocessable && filter.Dirty && !filter.removed)
                {
                    filter.RunPreprocess();
                    
                    while (filter.Preprocessing)
                    {
                        yield return null;
                    }

                    filter.Dirty = false;
                }
            }

            // Saves once all filters are done, then waits 0.1 s before clearing the static flag
            // and telling the actor that preprocessing has finished.
            Save();

            yield return new WaitForSeconds(.1f);

            CurrentlyPreprocessing = false;
            
            FilteredActor.PreprocessAllDone();
        }
        
        public void RunPreprocessAll()
        {
            // StudioEngine runs the coroutine, because Filter has no coroutine runner of its own.
            StudioEngine.I.RunCoroutine(RunPreprocessEnum());
        }
        
        public virtual void RunPreprocess()
        {
            if (IsPreprocessable)
            {
                //Reset before starting to process this filter if needed (for example shoud_mag_hips)
                FilteredActor.PrepareForPreprocessing();

                StartPreprocessing();
            }
        }

        /// <summary>
        /// Static, so it is shared by every filter and actor; it is true from the start of
        /// RunPreprocessEnum until 0.1 s after the final save.
        /// </summary>
        public static bool CurrentlyPreprocessing { get; private set; }
        

        public virtual void Awake()
        {
            
        }

        public void PRemove()
        {
            OnRemove();
        }

        protected virtual void OnRemove()
        {
            
        }
        /// <summary>
        /// Runs from PStart. When the curves list length differs from CurveCount, extra curves are
        /// removed from the end and missing ones are added as flat full-weight curves, and a
        /// notification reports the change, such as 1=&gt;3.
        /// </summary>
        private void SanitizeInstance()
        {
            if (CurveCount != curves.Count)
            {
                var c = curves.Count;
                
                //cut curves if there are too many
                while (curves.Count > CurveCount)
                {
                    curves.RemoveAt(curves.Count - 1);
                }
                
                //add curves if not enough
                for(int i = curves.Count; i < CurveCount; i++)
                {
                    curves.Add(new StudioCurve(UseWholeKeys, GetCurveColor(i)));
                    curves[i].Add
                    (
                        new BezierFrame
                        {
                            time = 0,
                            value = 1,
                        }
                    );
    
                    curves[i].Add
                    (
                        new BezierFrame
                        {
                            time = 1,
                            value = 1,
                        }
                    );
                }
                
                NotificationManager.I.ShowNotification(new NotificationOptions($"{Title} curve count {c}=>{curves.Count}"));
            }
        }

        /// <summary>
        /// Scans backwards for the latest pose whose time is strictly less than the given time,
        /// assuming TPoseFrames is in ascending time order. With poses at 0, 5 and 10, time 7 gives
        /// the pose at 5, while time 5 gives the pose at 0. It returns null when no pose is
        /// earlier.
        /// </summary>
        public CalibrationPoseFrame GetTPose(float time)
        {
            var tPoses = FilteredActor.Actor.TPoseFrames;
            for (int i = tPoses.Count - 1; i >= 0; i--)
            {
                if (tPoses[i].time < time)
                {
                    return tPoses[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the leading poses at time 0 or below and stops at the first later one, so times
        /// 0, 0, 3 give the first two poses. When none qualify but poses exist, the first pose is
        /// used with a warning, so times 2, 4 give the pose at 2.
        /// </summary>
        public IReadOnlyList<CalibrationPoseFrame> InitialTPoses()
        {
            List<CalibrationPoseFrame> initial = new List<CalibrationPoseFrame>();
            var tPoses = FilteredActor.Actor.TPoseFrames;

            for (int i = 0; i < tPoses.Count; i++)
            {
                if (!(tPoses[i].time <= 0f))
                {
                    break;
                }

                initial.Add(tPoses[i]);
            }

            if (initial.Count == 0 && tPoses.Count > 0)
            {
                Debug.LogWarning("Premature calibration injection");
                initial.Add(tPoses[0]);
            }

            return initial;
        }

        /// <summary>
        /// Fires OnTPoseFrame only when the newest pose is a different instance from CurrentTPose,
        /// so repeated calls announce each new live pose only once.
        /// </summary>
        public void TriggerLiveActorTPose()
        {
            CalibrationPoseFrame latest = null;
            if (FilteredActor.Actor.TPoseFrames.Count > 0)
            {
                latest = FilteredActor.Actor.TPoseFrames.Last();
            }

            if (latest != null && CurrentTPose != latest)
            {
                CurrentTPose = latest;
                OnTPoseFrame(CurrentTPose);
            }
        }

        /// <summary>
        /// Playback only. At frame 0 every initial pose is fired in order, leaving CurrentTPose on
        /// the last one; _previousPose is not touched. On later frames the pose preceding that
        /// frame's sData value fires only if it differs from _previousPose.
        /// </summary>
        private void TriggerTPoseIfAny()
        {
            if (FilteredActor.Actor.isPlayback)
            {
                if (CurrentFrame == 0)
                {
                    foreach (var tPose in InitialTPoses())
                    {
                        CurrentTPose = tPose;
                        if (CurrentTPose != null)
                        {
                            OnTPoseFrame(CurrentTPose);
                        }
                    }
                }
                else
                {
                    float snapTime = RawPlayback.currentRecording.GetInfo(FilteredActor.Actor.HubID).sData[CurrentFrame];
                    CurrentTPose = GetTPose(snapTime);
                    if (CurrentTPose != null && CurrentTPose != _previousPose)
                    {
                        OnTPoseFrame(CurrentTPose);
                        _previousPose = CurrentTPose;
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Makes PStart run once per instance; it is also checked by PAfterFrame to start the
        /// filter lazily.
        /// </summary>
        private bool startExecuted = false;
        /// <summary>
        /// Caches for the InjectFilter members, built on the first InjectDependencies call. They
        /// are stored as deferred LINQ queries, so the attribute filter runs again on every
        /// enumeration.
        /// </summary>
        private IEnumerable<PropertyInfo> injectableProperties = null;
        private IEnumerable<FieldInfo> injectableFields = null;
        private CommandDefinition showGraphCmd;
        private CommandDefinition hideGraphCmd;
        [UsedImplicitly]
        [FilterFunc(Title = "Show graph", SupportsLive = true,EditorOnly = true)]
        public void ShowGraph()
        {
            graphInfo.panel.PanelVisibility = true;
        }
        
        [UsedImplicitly]
        [FilterFunc(Title = "Hide graph", SupportsLive = true,EditorOnly = true)]
        public void HideGraph()
        {
            graphInfo.panel.PanelVisibility = false;
        }

        public void POnCommandAck(Jalvorix.Smartsuit.Networking.IRequest request, byte command)
        {
            OnCommandAck(request, command);
        }

        protected virtual void OnCommandAck(Jalvorix.Smartsuit.Networking.IRequest request, byte command)
        {
            
        }

        protected virtual void OnTPoseFrame(CalibrationPoseFrame tposeFrame)
        {
            
        }

        /// <summary>
        /// Injection runs first so that Start already sees sibling references; curves are sanitized
        /// before the graph is created. startExecuted is set before Start, so an exception from
        /// Start is logged and not retried.
        /// </summary>
        public void PStart()
        {
            if (startExecuted)
            {
                return;
            }

            InjectDependencies();
            startExecuted = true;
            
            SanitizeInstance();

            StartGraphModule();

            try
            {
                Start();
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to start filter " + Title + "\n" + e.Message + "\n" + e.StackTrace);
            }
        }

        private void StartGraphModule()
        {
            // FindObjectOfType searches the loaded scene; without a factory, only an error is
            // logged and graphInfo stays unset.
            GraphFactory gf = FindObjectOfType<GraphFactory>();
            if (gf)
            {
                // The graph name joins Title, the sanitized hub id and L for live or P for
                // playback. Live graphs get a FilterTimeMachine so they can read the filter's
                // current Time; playback passes null.
                graphInfo = gf.CreateGraph(Title + ":" + FilteredActor.Actor.HubIDSanitized + ":" + (FilteredActor.Actor.isLive ? "L" : "P"), FilteredActor.Actor.isPlayback ? null : new FilterTimeMachine(this));
            }
            else
            {
                Debug.LogError("Graph factory not found!!");
            }
        }

        /// <summary>
        /// Reads graphInfo.source, so it requires a graph to have been created in PStart.
        /// </summary>
        public GraphDataSource Graphs => graphInfo.source;
        protected GraphInfo graphInfo { get; set; }
        public IReadOnlyList<RecRegion> Regions
        {
            get
            {
                // Copies the current meta file's regions and sorts the copy by StartTime on each
                // access, leaving the source list's order unchanged.
                var sorted = new List<RecRegion>(RawPlayback.currentMetaFile.regions);
                sorted.Sort(new RegionComparer());
                return sorted;
            }
        }

        private class RegionComparer : IComparer<RecRegion>
        {
            public int Compare(RecRegion x, RecRegion y)
            {
                // A null first region is ordered after any other; otherwise StartTime is compared
                // with the second region's StartTime.
                if (x == null)
                    return 1;
                else
                    return x.StartTime.CompareTo(y?.StartTime);
            }
        }

        /// <summary>
        /// Reads Time through the filter reference on each access, so the graph always sees the
        /// latest value set by PBeforeFrame or PAfterFrame.
        /// </summary>
        public class FilterTimeMachine : ITimeMachine
        {
            private readonly Filter _filter;

            public FilterTimeMachine(Filter filter)
            {
                _filter = filter;
            }

            public float Time => _filter.Time;
        }

        public virtual void OnStartLoop()
        {
            
        }

        /// <summary>
        /// Drops keys whose time lies outside [0, 1]. Indices are collected first and removed from
        /// the highest down, so earlier removals do not shift the ones still pending: indices 0 and
        /// 3 are removed as 3, then 0. A curve left with no keys gets a flat weight of 1 again.
        /// </summary>
        public void PSanitizeKeys()
        {
            for (int i = 0; i < curves.Count; i++)
            {
                List<int> indexes = new List<int>();
                int index = 0;
                foreach (var key in curves[i].keys)
                {
                    if (key.time < 0f || key.time > 1f)
                    {
                        indexes.Add(index);
                    }

                    index++;
                }

                for (int j = indexes.Count-1; j >= 0; j--)
                {
                    curves[i].RemoveKey(indexes[j]);
                }

                if (curves[i].length == 0)
                {
                    curves[i].Add(new BezierFrame {time = 0f, value = 1f});
                    curves[i].Add(new BezierFrame {time = 1f, value = 1f});
                }
            }
        }

        [FilterFunc(Title = "Reset")]
        public virtual bool ResetCurves()
        {
            // Sets every curve to a constant 1, then notifies widgets; it always returns true.
            ClearCurves();
            NotifyChange();
            return true;
        }
        
        [FilterFunc(Title = "Copy Keys", EditorOnly = true, SupportsLive = false)]
        public void CopyKeys()
        {
            ToCopy = this;
        }
        
        
        [FilterFunc(Title = "Paste Keys", EditorOnly = true, SupportsLive = false)]
        public void PasteKeys()
        {
            // Does nothing when no filter has been copied or when the source is this same filter.
            if (ToCopy == null || ToCopy == this)
            {
                return;
            }

            // Copies only the curves both filters have, so a 3-curve source pasted into a 1-curve
            // filter fills curve 0 only. Each key is rebuilt as a new BezierFrame from the source
            // key. Nothing calls NotifyChange or Save afterwards.
            for (int i = 0; i < Mathf.Min(ToCopy.curves.Count, this.curves.Count); i++)
            {
                this.curves[i].keys.Clear();
                ToCopy.curves[i].keys.ForEach(item => this.curves[i].keys.Add(new BezierFrame(item)));
            }
        }

        public virtual void OnLiveActorReset()
        {
            
        }
        
        /// <summary>
        /// Setting true first clears the flag on every filter of the actor, this one included, then
        /// sets it here, so this filter is left as the only one showing its gizmo. Setting false
        /// affects only this filter.
        /// </summary>
        public bool ShowGizmo
        {
            get => _showGizmo;
            set
            {
                if (value)
                {
                    for (int i = 0; i < FilterCount; i++)
                    {
                        FilterAt(i)._showGizmo = false;
                    }
                }

                _showGizmo = value;
            }
        }

        public virtual bool HasGizmo => false;

        /// <summary>
        /// Widgets, commands and the graph are torn down before the OnDestroy hook runs.
        /// </summary>
        public void PDestroy()
        {
            HideWidgets();
            UnregisterCommands();
            DisposeGraph();
            OnDestroy();
        }

        protected virtual void OnDestroy()
        {
            
        }

        public void PBeforeFrame(float time,int currentFrame)
        {
            // Only the time is stored here; the frame index is recorded later by PAfterFrame.
            Time = time;
        }

        public void CopyFrom(Filter other)
        {
            // Copies every FilterParam field value from the other filter by reflection, using this
            // type's field list, so the other filter must be of this type or a subclass, or
            // reflection throws. Reference-typed values end up shared between the two filters.
            Fields.ForEach(f => f.info.SetValue(this, f.info.GetValue(other)));
        }
        
        /// <summary>
        /// Write-only from outside. It starts true, so the first PAfterFrame resolves dependencies;
        /// setting it true again makes the next frame resolve them again.
        /// </summary>
        public bool DirtyInjectable { private get; set; } = true;

        private void DisposeGraph()
        {
            // Disposes only when a GraphFactory still exists in the scene and a graph was created.
            if (FindObjectOfType<GraphFactory>() && graphInfo != null)
            {
                GraphFactory.Dispose(graphInfo);
            }
        }
        
        /// <summary>
        /// Covers public and non-public instance members marked InjectFilter. Properties are set
        /// only when they have a setter, and fields are always set. Each member gets the first
        /// non-removed filter whose runtime type implements the member's declared type, or null
        /// when none matches.
        /// </summary>
        private void InjectDependencies()
        {
            if (injectableProperties == null)
            {
                injectableProperties = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(prop =>
                    prop.IsDefined(typeof(InjectFilter), true));
            }
            
            if(injectableFields == null)
            {
                injectableFields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(prop =>
                    prop.IsDefined(typeof(InjectFilter), true));
            }
            
       
            foreach (var injectableProperty in injectableProperties)
            {
                if (injectableProperty.CanWrite)
                {
                    Type filterType = injectableProperty.PropertyType;

                    injectableProperty.SetValue(this, GetFilterWithSupport(filterType));
                }
            }
            
            foreach (var injectableField in injectableFields)
            {
                Type filterType = injectableField.FieldType;

                injectableField.SetValue(this, GetFilterWithSupport(filterType));
            }
        }

        /// <summary>
        /// Clears every injectable member; it enumerates the caches that InjectDependencies builds,
        /// so it relies on that call having run first.
        /// </summary>
        private void ReleaseDependencies()
        {
            foreach (var injectableProperty in injectableProperties)
            {
                if (injectableProperty.CanWrite)
                {
                    injectableProperty.SetValue(this, null);
                }
            }
            
            foreach (var injectableField in injectableFields)
            {
                injectableField.SetValue(this, null);
            }
        }

        public void PAfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
        {
            
            // The _Process suffix keeps measurements taken during preprocessing apart from normal
            // playback measurements.
            var injectPropertiesKey = Performance.StartMeasurement(Title + "_InjectProperties" + (Preprocessing ? "_Process" : ""));
            
            if (DirtyInjectable)
            {
                DirtyInjectable = false;
                InjectDependencies();
            }
            
            Performance.StopMeasurement(injectPropertiesKey);
            
            Time = time;
            CurrentFrame = currentFrame;
            
            // A filter that has not been started yet is started on its first frame, after Time and
            // CurrentFrame are set, so Start already sees them.
            if (!startExecuted)
            {
                PStart();
            }
            
            // Exceptions from the T-pose hooks or from AfterFrame are logged with the time, frame
            // and Title, and do not propagate out of PAfterFrame.
            try
            {
                TriggerTPoseIfAny();
                Performance.Measure(Title + "_afterframe" + (Preprocessing ? "_Process" : ""),() => AfterFrame(Time, CurrentFrame, frame));
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to execute after frame {time} {currentFrame} {Title}\n{e.Message}\n{e.StackTrace}");
            }
        }


        protected virtual void Start()
        {
            
        }

        public void PUpdate()
        {
            Update();
        }
        
        public void PUpdateAlways()
        {
            if (FilteredActor.Actor.isLive)
            {
                RegisterCommands();
            }

            // The UpdateAlways hook runs for live and playback actors alike.
            UpdateAlways();
        }

        private void RegisterCommands()
        {
            
        }

        private void UnregisterCommands()
        {
            
        }

        public void POnGUI()
        {
            OnGUI();
        }

        protected virtual void OnGUI()
        {
            
        }
        /// <summary>
        /// Guards ShowWidgets and HideWidgets so repeated calls have no effect. The flag also
        /// changes for live actors, but widgets are created and destroyed only for playback actors.
        /// </summary>
        private bool showingWidgets = false;
        public void ShowWidgets()
        {
            if (!showingWidgets)
            {
                showingWidgets = true;

                if (FilteredActor.Actor.isPlayback)
                {
                    FilterWidgetInstantiator.InstantiateWidgetsForFilter(this);
                }
            }
        }

        public void HideWidgets()
        {
            if (showingWidgets)
            {
                showingWidgets = false;

                if (FilteredActor.Actor.isPlayback)
                {
                    FilterWidgetInstantiator.DestroyWidgetsForFilter(this);
                }
            }
        }

        protected virtual void Update()
        {
            
        }
        
        protected virtual void UpdateAlways()
        {
            
        }


        public void PLateUpdate()
        {
            LateUpdate();
        }
        
        protected virtual void LateUpdate()
        {
            
        }

        protected virtual void BeforeFrame(float normalizedTime, int currentFrame)
        {

        }

        protected virtual void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
        {

        }

        /// <summary>
        /// Start customs preprocessing process.
        /// You need to extend this in subclasses if you want to control how
        /// your filter reacts to WeightChanged event.
        /// You also need to call this to initialize the SSR recording.
        /// Override it at your own risk.
        /// </summary>
        public virtual void StartPreprocessing()
        {
            // The measurement and stopwatch start for every actor, but only a playback actor sets
            // Preprocessing and subscribes FinishPreprocessing; for a live actor the measurement
            // is never stopped in the code shown.
            performanceGuid = Performance.StartMeasurement("Preprocessing_" + Title);
            preprocessingWatch = new Stopwatch();
            preprocessingWatch.Start();
            if (FilteredActor.Actor.isPlayback)
            {
                Preprocessing = true;

                // The region is cleared and playback restarts at 0 at 100x speed, so the whole
                // recording plays through once, quickly.
                RawPlayback.region = null;
                RawPlayback.GoToS(0);
                RawPlayback.PlaybackSpeedS = 100.0f;
                RawPlayback.PlayS();
                RawPlayback.LoopS = false; // Because when going past the end of the SSR the playback doesnt stop until its done looping
                // The handler is removed again in FinishPreprocessing, so each run reacts to a
                // single loop end.
                RawPlayback.OnFinishLoop += FinishPreprocessing;
            }
        }
        private Stopwatch preprocessingWatch;

        private void FinishPreprocessing()
        {
            // Clearing the flag first lets RunPreprocessEnum move on to the next filter on its
            // next poll.
            Preprocessing = false;

            RawPlayback.OnFinishLoop -= FinishPreprocessing;

            // Runs before RestoreFromPreprocessing, so overrides still see the actor as
            // preprocessing left it.
            EndProprocessing();
            
            FilteredActor.RestoreFromPreprocessing();
            
            if (FilteredActor.Actor.isPlayback)
            {
                FilteredActor.Save();
            }

            NotifyChange();

            OnPreprocessed?.Invoke();

            Performance.StopMeasurement(performanceGuid);

            if (preprocessingWatch != null)
            {
                preprocessingWatch.Stop();
            }
        }

        public virtual void EndProprocessing()
        {
            
        }

        #region overrides

        /// <summary>
        /// These operators let a Filter be tested directly, as in if (filter) or !filter; each one
        /// compares the reference with null.
        /// </summary>
        public static bool operator !(Filter f)
        {
            return f == null;
        }

        public static implicit operator bool(Filter f)
        {
            return f != null;
        }

        public virtual void OnStartRecord()
        {
        }
        
        
        #endregion

        private string performanceGuid;

        public string AsValue()
        {
            // A filter's value representation is its Title.
            return Title;
        }
    }
}
