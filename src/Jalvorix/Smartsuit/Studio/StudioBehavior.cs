/*
 * Base component for studio objects. It offers cached transform accessors, shortcuts to singleton
 * panels and managers, and typed wrappers around SolutionSettingsManager. It also wires events on
 * an opt-in basis. Start checks by reflection which virtual hooks the concrete class overrides and
 * subscribes only those hooks to their source events, and OnDestroy removes the same
 * subscriptions. A subclass that declares its own Start must call base.Start, otherwise none of
 * its hooks are wired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using NorreNix;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioBehavior : MemoryBehavior
    {
        /// <summary>
        /// Fetches the transform on first access and caches it. Unity's null check also triggers a
        /// fresh fetch if the cached object was destroyed.
        /// </summary>
        public Transform _Transform
        {
            get
            {
                if (!_transform)
                    _transform = transform;

                return _transform;
            }
        }
        
        /// <summary>
        /// Same lazy cache, filled through GetComponentPerformance on first access.
        /// </summary>
        public RectTransform _RectTransform
        {
            get
            {
                if (!_rectTransform)
                    _rectTransform = this.GetComponentPerformance<RectTransform>();

                return _rectTransform;
            }
        }
        
        private Transform _transform;
        private RectTransform _rectTransform;


        /// <summary>
        /// Read again on every access, so it always reflects the current data source of the
        /// manager.
        /// </summary>
        protected DataSource Sources => DataSourceManager.I.sources;

        protected static Notification ShowNotification(NotificationOptions options)
        {
            return NotificationManager.I.ShowNotification(options);
        }

        protected BodyDimensionsPanel Panel_BodyDimensions => BodyDimensionsPanel.I;

        protected static NorreNix.ColorPicker Panel_ColorPicker => NorreNix.ColorPicker.I;

        protected UsbInterfacePanel Panel_UsbInterface => UsbInterfacePanel.I;

        protected ExportPanel Panel_Export => ExportPanel.I;

        protected FirmwareUpdateModal Panel_Firmware => FirmwareUpdateModal.I;

        protected StudioVersionPanel _StudioVersionPanel => StudioVersionPanel.I;

        protected DebugRecorderPanel Panel_DebugRecorder => DebugRecorderPanel.I;

        protected ExplorerPanel Panel_Explorer => ExplorerPanel.I;

        protected RecorderPanel Panel_RecorderTimeLine => RecorderPanel.I;

        protected HeaderPanel Panel_Header => HeaderPanel.I;
        public AdvancedPlaybackControlPanel Panel_AdvancedPlaybackControls => AdvancedPlaybackControlPanel.I;

        public FilterMasterPanel Panel_FilterMaster => FilterMasterPanel.I;
        protected static List<SmartsuitStudioActor> LiveAliveSuits => ActorsManager.I.liveActors;
        protected static List<SmartsuitStudioActor> PlaybackAliveSuits => ActorsManager.I.playbackActors;

        /// <summary>
        /// The four overloads are chosen by the static type of the value and forward it to the
        /// matching typed setter.
        /// </summary>
        protected void SetSetting(SolutionSettingsManager.Setting setting, string value)
        {
            SolutionSettingsManager.SetString(setting, value);
        }
        
        protected void SetSetting(SolutionSettingsManager.Setting setting, int value)
        {
            SolutionSettingsManager.SetInt(setting, value);
        }
        
        protected void SetSetting(SolutionSettingsManager.Setting setting, bool value)
        {
            SolutionSettingsManager.SetBool(setting, value);
        }
        
        protected void SetSetting(SolutionSettingsManager.Setting setting, float value)
        {
            SolutionSettingsManager.SetFloat(setting, value);
        }
        
        /// <summary>
        /// Checks T against the supported types in order and boxes the result through object so it
        /// can be cast to T. For example, GetSetting&lt;bool&gt; calls GetBool.
        /// GetSetting&lt;object&gt; returns the raw stored value, and any other T, such as double,
        /// throws a UnityException.
        /// </summary>
        protected T GetSetting<T>(SolutionSettingsManager.Setting setting)
        {
            if (typeof(T) == typeof(int))
                return (T) (object) SolutionSettingsManager.GetInt(setting);
            
            if (typeof(T) == typeof(bool))
                return (T) (object) SolutionSettingsManager.GetBool(setting);
            
            if (typeof(T) == typeof(string))
                return (T) (object) SolutionSettingsManager.GetString(setting);
        
            if (typeof(T) == typeof(float))
                return (T) (object) SolutionSettingsManager.GetFloat(setting);

            if (typeof(T) == typeof(object))
                return (T)SolutionSettingsManager.GetValue(setting);
        
            throw new UnityException("The requested type is not supported");
        }

        public bool HasSetting(SolutionSettingsManager.Setting setting)
        {
            return SolutionSettingsManager.HasSetting(setting);
        }

        /// <summary>
        /// The action runs at the end of the current frame, after rendering,
        /// because the coroutine waits on WaitForEndOfFrame. It also needs this component to be
        /// active so the coroutine can start.
        /// </summary>
        protected void ExecuteAtEndOfFrame(Action act)
        {
            StartCoroutine(AtEndOfFrame(act));
        }

        /// <summary>
        /// Waits until the end of the current frame, then invokes the action once.
        /// </summary>
        IEnumerator AtEndOfFrame(Action act)
        {
            yield return new WaitForEndOfFrame();
            act.Invoke();
        }

        /// <summary>
        /// Stops early when no StudioEngine exists. In that case no hook is subscribed at all,
        /// including the ones that do not depend on the engine. Each block below subscribes a hook
        /// only when the concrete class overrides it, so classes that do not override a hook never
        /// receive its calls.
        /// </summary>
        protected void Start()
        {
            if (StudioEngine.I == null)
            {
                return;
            }
            // These two hooks are driven by the engine's per-frame events, so an override runs
            // every frame.
            if (this.StudioBehaviorAcceptMethod(nameof(LateUpdateAnyway)))
            {
                StudioEngine.I.LateUpdateAnyway += LateUpdateAnyway;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(UpdateAnyway)))
            {
                StudioEngine.I.UpdateAnyway += UpdateAnyway;
            }
            
            // Data hooks attach to the receiver's singleton instance.
            if (this.StudioBehaviorAcceptMethod(nameof(OnSuitData)))
            {
                SmartsuitReceiver.I.OnSuitData += OnSuitData;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnSuitDataThreaded)))
            {
                SmartsuitReceiver.I.OnThreadedData += OnSuitDataThreaded;
            }
            
            // The settings, playback, filter-timeline and explorer-row events are static, so no
            // instance lookup is needed.
            if (this.StudioBehaviorAcceptMethod(nameof(OnSettingChange)))
            {
                SolutionSettingsManager.OnSettingChange += OnSettingChange;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnPlaybackFileLoaded)))
            {
                RawPlayback.OnFileLoaded += OnPlaybackFileLoaded;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnPlaybackFileUnloaded)))
            {
                RawPlayback.OnFileUnload += OnPlaybackFileUnloaded;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnFilterSelected)))
            {
                FilterTimeline.OnSelect += OnFilterSelected;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnExplorerRowDelete)))
            {
                ExplorerRow.OnDelete += OnExplorerRowDelete;
            }

            // This subscribes to the memory setting event inherited from MemoryBehavior.
            if (this.StudioBehaviorAcceptMethod(nameof(OnMemorySettingChange)))
            {
                OnMemorySettingEvent += OnMemorySettingChange;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnLiveFilterActivated)))
            {
                LiveFiltersManager.I.OnLiveFilterActivate += OnLiveFilterActivated;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnLiveFilterDeactivated)))
            {
                LiveFiltersManager.I.OnLiveFilterDeactivate += OnLiveFilterDeactivated;
            }
            
            // The first-frame hook is not an event. A coroutine calls it once, one frame later.
            if (this.StudioBehaviorAcceptMethod(nameof(OnFirstFrame)))
            {
                StartCoroutine(OnFirstFrameEnum());
            }

        }
        
        /// <summary>
        /// Mirrors Start hook for hook. Instance-based sources are checked for null first because
        /// their singletons may already be gone during teardown. Static events need no check.
        /// Removing a handler that was never added does nothing in C#, so this is harmless even
        /// when Start returned early.
        /// </summary>
        protected void OnDestroy()
        {
            if (StudioEngine.I != null && this.StudioBehaviorAcceptMethod(nameof(LateUpdateAnyway)))
            {
                StudioEngine.I.LateUpdateAnyway -= LateUpdateAnyway;
            }
            
            if (StudioEngine.I != null && this.StudioBehaviorAcceptMethod(nameof(UpdateAnyway)))
            {
                StudioEngine.I.UpdateAnyway -= UpdateAnyway;
            }
            
            if (SmartsuitReceiver.I != null && this.StudioBehaviorAcceptMethod(nameof(OnSuitData)))
            {
                SmartsuitReceiver.I.OnSuitData -= OnSuitData;
            }
            
            if (SmartsuitReceiver.I != null && this.StudioBehaviorAcceptMethod(nameof(OnSuitDataThreaded)))
            {
                SmartsuitReceiver.I.OnThreadedData -= OnSuitDataThreaded;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnSettingChange)))
            {
                SolutionSettingsManager.OnSettingChange -= OnSettingChange;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnPlaybackFileLoaded)))
            {
                RawPlayback.OnFileLoaded -= OnPlaybackFileLoaded;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnPlaybackFileUnloaded)))
            {
                RawPlayback.OnFileUnload -= OnPlaybackFileUnloaded;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnFilterSelected)))
            {
                FilterTimeline.OnSelect -= OnFilterSelected;
            }
            
            if (this.StudioBehaviorAcceptMethod(nameof(OnExplorerRowDelete)))
            {
                ExplorerRow.OnDelete -= OnExplorerRowDelete;
            }

            if (this.StudioBehaviorAcceptMethod(nameof(OnMemorySettingChange)))
            {
                OnMemorySettingEvent -= OnMemorySettingChange;
            }

            if (LiveFiltersManager.I != null && this.StudioBehaviorAcceptMethod(nameof(OnLiveFilterActivated)))
            {
                LiveFiltersManager.I.OnLiveFilterActivate -= OnLiveFilterActivated;
            }
            
            if (LiveFiltersManager.I != null && this.StudioBehaviorAcceptMethod(nameof(OnLiveFilterDeactivated)))
            {
                LiveFiltersManager.I.OnLiveFilterDeactivate -= OnLiveFilterDeactivated;
            }
        }

        /// <summary>
        /// These hooks are empty by default. Overriding one is what makes Start subscribe it.
        /// </summary>
        protected virtual void OnLiveFilterActivated(int index)
        {
            
        }
        
        protected virtual void OnLiveFilterDeactivated(int index)
        {
            
        }
        
        protected virtual void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
        }

        protected virtual void OnExplorerRowDelete(ExplorerRow row)
        {
        }

        protected virtual void OnFilterSelected(FilterTimeline timeline)
        {
        }

        protected virtual void OnPlaybackFileLoaded()
        {
        }

        protected virtual void OnPlaybackFileUnloaded()
        {
        }
        
        protected virtual void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
        }

        /// <summary>
        /// Receives the bytes and sender endpoint from the receiver's threaded data event.
        /// </summary>
        protected virtual void OnSuitDataThreaded(byte[] data, IPEndPoint point)
        {
        }
        
        /// <summary>
        /// Internal rather than protected. HasMethod searches non-public members, so this override
        /// is still detected.
        /// </summary>
        internal virtual void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
        }
        
        protected virtual void USB_OnGotConfiguration()
        {
        }

        /// <summary>
        /// Yielding null resumes on the next frame, so OnFirstFrame runs after the frame in which
        /// Start ran.
        /// </summary>
        IEnumerator OnFirstFrameEnum()
        {
            yield return null;
            OnFirstFrame();
        }
        
        protected virtual void OnFirstFrame()
        {
        }

        /// <summary>
        /// Called from StudioEngine's Update through its event. Because it is an event
        /// subscription, it is not tied to this object's own Update.
        /// </summary>
        protected virtual void UpdateAnyway()
        {
        }
        
        protected virtual void LateUpdateAnyway()
        {
        }
    }

    public static class StudioObjectExtensions
    {
     
        /// <summary>
        /// Looks up a non-public instance method by name on the runtime type, which returns the
        /// most-derived override. It then compares that method's declaring type with the declaring
        /// type of its first base definition. For example, a subclass overriding OnSettingChange is
        /// declared in the subclass while the base definition belongs to StudioBehavior, so the
        /// result is true. If nothing overrides the hook, both declaring types are StudioBehavior
        /// and the result is false.
        /// </summary>
        public static bool HasMethod(this object objectToCheck, string methodName, Type notType)
        {
            var methodInfo = objectToCheck.GetType().GetMethod(methodName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic);

            // The base definition is declared in another class only when the hook is overridden.
            return methodInfo.GetBaseDefinition().DeclaringType != methodInfo.DeclaringType;
        }

        /// <summary>
        /// Passes the type through to HasMethod, which compares declaring types only.
        /// </summary>
        public static bool StudioBehaviorAcceptMethod(this object objectToCheck, Type rootType, string method)
        {
            return objectToCheck.HasMethod(method, rootType);
        }
        
        public static bool StudioBehaviorAcceptMethod(this object objectToCheck, string method)
        {
            return objectToCheck.HasMethod(method, null);
        }
        
    }
    
    
}
