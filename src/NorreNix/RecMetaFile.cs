/*
 * Holds per-recording metadata: named time regions, a list of filters run around each frame, and
 * one body model with its color per suit. Filter hooks run in list order. Each call is wrapped so
 * one throwing filter is logged and the rest still run. Region helpers look up by time or name,
 * build unique names and bound where a region can move without overlapping others. Solution maps a
 * folder path to its recordings and motion library, with a lazily created sandbox for work without
 * a solution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix;

namespace NorreNix
{


    [System.Serializable]
    public class RecMetaFile
    {
        public List<RecRegion> regions = new List<RecRegion>();

        public List<Filter> filters = new List<Filter> {};
        public List<MetaBodyModel> bodyModels = new List<MetaBodyModel>();


        public bool hasVirtualProduction = false;
        public bool hasVideoReference = false;


        public delegate void MetaEvent();

        /// <summary>
        /// Raised only through NotifyChange, which callers invoke after editing; the null check
        /// covers having no subscribers.
        /// </summary>
        public event MetaEvent OnChange;

        public void NotifyChange()
        {
            if (OnChange != null) OnChange();
        }

        /// <summary>
        /// The first entry with an exact suit-name match wins. Its stored color is written back
        /// onto the body model before returning, and null comes back when no suit matches.
        /// </summary>
        public BodyModel GetBodyModelForSuit(string suitname)
        {
            foreach (var bm in bodyModels)
            {
                if (bm.suitname == suitname)
                {
                    if (bm.bodyModel != null)
                        bm.bodyModel._Color = bm.color;

                    return bm.bodyModel;
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the first entry for the suit in place, or appends a new one, and records the
        /// model's current color alongside it.
        /// </summary>
        public void SetBodyModelForSuit(string suitname, BodyModel bm)
        {
            MetaBodyModel mbm = new MetaBodyModel();
            bool contained = false;

            foreach (var _mbm in bodyModels)
            {
                if (_mbm.suitname == suitname)
                {
                    mbm = _mbm;
                    contained = true;
                    break;
                }
            }

            if (!contained)
            {
                bodyModels.Add(mbm);
            }

            mbm.suitname = suitname;
            mbm.bodyModel = bm;
            mbm.color = bm._Color;
        }

        /// <summary>
        /// Only active filters run; an exception is logged with the filter's title and stack trace,
        /// then the loop continues.
        /// </summary>
        public void ExecuteFiltersAfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            foreach (var filter in filters)
            {
                if(filter.active) {
                    try {
                        filter.PAfterFrame(normalizedTime, currentFrame, frame);
                    }
                    catch (Exception e) {
                        Debug.LogError("Failed to process filter.AfterFrame " + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every filter, active or not, with no exception guard.
        /// </summary>
        public void DisposeFilters(){
            foreach(var filter in filters){
                filter.PDestroy();
            }
        }

        public void SanitizeFilterKeys(){
            foreach(var filter in filters){
                filter.PSanitizeKeys();
            }
        }

        public void ExecuteFiltersBeforeFrame(float normalizedTime, int currentFrame)
        {
            foreach (var filter in filters)
            {
                if(filter.active) {
                    try {
                        filter.PBeforeFrame(normalizedTime, currentFrame);
                    }
                    catch (Exception e) {
                        Debug.LogError("Failed to process filter.BeforeFrame" + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the per-frame hooks, Start runs for every filter whether active or not.
        /// </summary>
        public void ExecuteFilterStart() {
            foreach (var filter in filters)
            {
                try {
                    filter.PStart();
                }
                catch (Exception e) {
                    Debug.LogError("Failed to process filter.Start " + filter.Title + "\n" + e.Message + "\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Both ends are inclusive and list order decides ties, so if one region ends at 5 and
        /// another starts at 5, time 5 returns whichever is listed first.
        /// </summary>
        public RecRegion GetRegionByTime(float time)
        {
            foreach (var r in regions)
            {
                if (r.EndTime >= time && r.StartTime <= time)
                    return r;
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against every region's name.
        /// </summary>
        public bool RegionNameExists(string name)
        {
            foreach (var r in regions)
            {
                if (r.name == name)
                    return true;
            }

            return false;
        }

        // Make unqiue region name within project. If name already exists add a numbered suffix until there is no conflict.
        public string MakeUniqueRegionName(string basename)
        {
            // Names are gathered once; if basename is free it is returned as is, otherwise numeric
            // suffixes are tried in increasing order until one is unused.
            List<string> names = new List<string>();

            foreach (var r in regions)
            {
                names.Add(r.name);
            }

            if (!names.Contains(basename))
            {
                return basename;
            }
            else
            {
                int c = 1;
                var unique = basename + "-" + c;

                do
                {
                    c++;
                    unique = basename + "-" + c;
                } while (names.Contains(unique));

                return unique;
            }

        }

        /**
         * Calculate the extemes where we can place or extend a region without overlapping another.
         */
        public float[] GetRegionLimits(RecRegion region, RecInfo recInfo, float buffer)
        {
            // Starts from the whole recording, 0 to Duration, then tightens to the nearest regions
            // fully before and after. Example: duration 60, buffer 0.5, region 10–20, others at
            // 2–8 and 25–30 give limits 8.5 and 24.5. Regions overlapping the given one change
            // neither bound.
            float[] limits = new float[2];
            limits[0] = 0;
            limits[1] = recInfo.Duration;
            foreach (var r in regions)
            {
                if (r != region)
                {
                    // check if before
                    if (r.EndTime <= region.StartTime && r.EndTime + buffer > limits[0])
                    {
                        limits[0] = r.EndTime + buffer;
                    }
                    // check if after
                    else if (r.StartTime >= region.EndTime && r.StartTime - buffer < limits[1])
                    {
                        limits[1] = r.StartTime - buffer;
                    }
                }
            }
            return limits;
        }
    }

    /// <summary>
    /// The color is kept here as well as on the model, so GetBodyModelForSuit can reapply it.
    /// </summary>
    [System.Serializable]
    public class MetaBodyModel
    {
        public string suitname;

        public BodyModel bodyModel;

        public Color color;

    }

    [System.Serializable]
    public class RecRegion : IDatabaseType, IValuable
    {
        public string name;
        public float StartTime;
        public float EndTime;

        public bool loop;
        /// <summary>
        /// Each default of 0.2 gives a LoopBlendTime of 0.4.
        /// </summary>
        public float loopOffsetStart = 0.2f;
        public float loopOffsetEnd = 0.2f;

        public bool loopStartFromZeroPosition;
        public bool loopSnapToAxis;
        public bool loopClosed;



        public Guid Guid { get; set; }

        public int Version { get; set; }

        /**
         * Get/Set the duration of the combined start and end loop offset together.
         */
        public float LoopBlendTime
        {
            // The setter always gives both offsets the same value, so doubling the start offset
            // yields the total.
            get
            {
                return loopOffsetStart * 2f;
            }
            // Clamps to 0..Duration and splits evenly. For a 4 s region, 6 gives 2 per side, 1
            // gives 0.5 and -1 gives 0.
            set
            {
                if (value < 0)
                {
                    loopOffsetStart = 0;
                    loopOffsetEnd = 0;
                }
                else if (value > Duration) {
                    loopOffsetStart = Duration / 2;
                    loopOffsetEnd = Duration / 2;   
                }
                else
                {
                    loopOffsetStart = value / 2;
                    loopOffsetEnd = value / 2;
                }
            }
        }

        public float Duration {
            get {
                return EndTime - StartTime;
            }
        }

        public float LoopOffsetDuration {
            get {
                return loopOffsetStart + loopOffsetEnd;
            }
        }

        /// <summary>
        /// Formats as name : start - end, e.g. Walk : 1.5 - 3.
        /// </summary>
        public string AsValue() {
            return string.Format("{0} : {1} - {2}", name, StartTime, EndTime);
        }

        /// <summary>
        /// Guid and Version are not copied, so the target keeps its own identity.
        /// </summary>
        public void CopyFrom(RecRegion region) {
            StartTime = region.StartTime;
            EndTime = region.EndTime;
            name = region.name;
            loop = region.loop;
            loopOffsetStart = region.loopOffsetStart;
            loopOffsetEnd = region.loopOffsetEnd;
            loopStartFromZeroPosition = region.loopStartFromZeroPosition;
            loopSnapToAxis = region.loopSnapToAxis;
        }

        /// <summary>
        /// The copy gets default Guid and Version values rather than those of the source.
        /// </summary>
        public static RecRegion From(RecRegion region) {
            RecRegion copy = new RecRegion();
            copy.CopyFrom(region);
            return copy;
        }
    }

    [System.Serializable]
    public class Solution : IValuable
    {
        public string path;

        public DateTime creationDate;
        public DateTime editDate;
        public bool deleted;

        public string name {
            get {
                return CrossPlatform.Filename(path);
            }
        }

        /// <summary>
        /// Recordings sit directly in the solution folder, so this is path itself.
        /// </summary>
        public string recordingsPath
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// MotionLibrary subfolder under the solution path.
        /// </summary>
        public string motionLibraryPath {
            get {
                return CrossPlatform.Path(path, "MotionLibrary");
            }
        }

        public string MotionLibraryFilePath(string name) {
            return CrossPlatform.Path(motionLibraryPath, name);
        }

        public string AsValue() {
            return path;
        }

        private static Solution _sandbox = null;
        // Metafile for recordings when working without a solution
        public static Solution Sandbox {
            // Created on first access, then shared for the rest of the process, under the
            // persistent data sandbox folder.
            get {
                if (_sandbox == null) {
                    Solution s = new Solution();
                    s.path = CrossPlatform.PathPersistentData("sandbox");
                    _sandbox = s;
                }
                return _sandbox;
            }
        }

        /// <summary>
        /// Only checks that a path is set, not that the folder exists.
        /// </summary>
        public bool ValidSolution {
            get {
                return !string.IsNullOrEmpty(path);
            }
        }

    }


}
