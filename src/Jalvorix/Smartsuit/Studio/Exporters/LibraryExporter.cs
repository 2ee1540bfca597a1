/*
 * Converts a recorded humanoid skeleton or a transform hierarchy into BVH, C3D or CSV files.
 * Callers initialise an exporter, call Clone once to fix the column or marker layout, call AddKeys
 * once per recorded frame, and then call Export with a path that has no extension. The BVH classes
 * reuse FBX base classes and hand the whole job to a CloneExporter. The C3D and CSV humanoid
 * exporters keep every frame in a list until Export. The CSV humanoid exporter also fills in
 * velocity and acceleration columns at export time, using moving averages over neighbouring
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Jalvorix.Smartsuit.Studio.C3DExporting;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    /// <summary>
    /// Base class whose face and blend-shape members forward to the protected exporter instead of
    /// writing anything themselves.
    /// </summary>
    public abstract class LibraryExporter
    {
        /// <summary>
        /// Both forwarding methods dereference this field, so it must be assigned before either one
        /// is called.
        /// </summary>
        protected CloneExporter exporter;

        #region IExporter implementation
        /// <summary>
        /// The createParent argument is not passed on; the head is always created with true.
        /// </summary>
        public virtual void CreateFace(string name, bool createParent)
        {
            exporter.CreateHead(name, true);
        }

        /// <summary>
        /// Passes the key through unchanged, so time and value keep whatever units the caller used.
        /// </summary>
        public virtual void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
            exporter.AddBlendAnimation(nodeName, blendName, time, value);
        }
        #endregion
    }
    #region Overrides

    /// <summary>
    /// Skeleton variant of the BVH export; it reuses the FBX skeleton setup and only changes how
    /// the file is written.
    /// </summary>
    public class BVHExporter : FBXExporter
    {
        /// <summary>
        /// Ignores the caller's useRoot and always asks the base for the root, which the
        /// hips-rooted BVH export below relies on.
        /// </summary>
        public override void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            base.Init(skeletonRig, true, fps);
        }

        /// <summary>
        /// Uses the hips bone's name as the hierarchy root and 1 / bvhFps as the frame interval;
        /// for example, bvhFps = 60 gives about 0.0167.
        /// </summary>
        public override void Export(string fullExportName)
        {
            exporter.ExportBVH(fullExportName, -1, skeletonRig.GetBoneTransform(HumanBodyBones.Hips).name,
                1f / CloneExportOptions.bvhFps, 0);
        }

        public override ExporterType Target { get; } = ExporterType.BVH;
    }

    /// <summary>
    /// Object-hierarchy variant; the root is the inherited transform rather than a humanoid bone.
    /// </summary>
    public class BVHObjectExporter : FBXObjectExporter
    {
        public override void Export(string fullExportName)
        {
            exporter.ExportBVH(fullExportName, -1, transform.name, 1f / CloneExportOptions.bvhFps, 1);
        }

        public override ExporterType Target { get; } = ExporterType.BVH_OBJECT;
    }

    /// <summary>
    /// Gathers world positions of the rig's bones for each frame and writes them as C3D point
    /// markers at Export.
    /// </summary>
    public class C3DExporter : IHumanoidExporter
    {

        /// <summary>
        /// Prefixes of bone names to leave out; ValidName rejects any name that starts with one of
        /// these.
        /// </summary>
        private readonly List<string> ignoreNames = new List<string>()
        {
            "JalvorixGuy_root",
            "LeftFinger",
            "RightFinger",
            "Tracker",
            "HeadVertex",
            "newton",
            "HeadVertex",
            "Props"
        };

        private SkeletonRig skeletonRig;

        /// <summary>
        /// Replaced by a fresh writer in Write, so this initial instance is never used for output.
        /// </summary>
        private C3dWriter writer = new C3dWriter(false);
        /// <summary>
        /// Marker labels that Clone fills; their order must match the order of points in every
        /// frame.
        /// </summary>
        private List<string> SkeletonMarkers = new List<string>();
        /// <summary>
        /// Holds the time of the most recent AddKeys call, which Write uses as the total duration.
        /// </summary>
        private float time;
        /// <summary>
        /// One list of marker positions per frame, in the order the frames were added.
        /// </summary>
        private List<List<Vector3C3D>> TwoDimValues = new List<List<Vector3C3D>>();

        #region IExporter implementation

        public ExporterType Target { get; } = ExporterType.C3D;

        public void CreateFace(string name, bool createParent)
        {
        }

        public void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
        }

        public void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            this.skeletonRig = skeletonRig;
        }

        /// <summary>
        /// Walks the same bones with the same filter as Clone, so point k of each frame belongs to
        /// label k.
        /// </summary>
        public void AddKeys(float time, int frame)
        {
            List<Vector3C3D> values = new List<Vector3C3D>();
            this.time = time;

            foreach (TransformRelative bone in skeletonRig.GetAllBonesTranformRelative(includeRoot: true))
            {
                if (!ValidName(bone.transform.name))
                {
                    continue;
                }

                Vector3 pos = bone.transform.position;
                // Scales by 1000 and swaps y with z, so Unity's vertical axis becomes the third
                // component; for example, (0.1, 1.2, 0.3) becomes (100, 300, 1200).
                values.Add(new Vector3C3D(
                    pos.x * 1000.0f,
                    pos.z * 1000.0f,
                    pos.y * 1000.0f
                ));
            }

            TwoDimValues.Add(values);
        }

        public void AddKeysTPose(float time)
        {
        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
        }
        #endregion

        /// <summary>
        /// Must run before Write so that the label list and PointsCount match the points in each
        /// frame.
        /// </summary>
        public void Clone()
        {
            foreach (TransformRelative bone in skeletonRig.GetAllBonesTranformRelative(includeRoot: true))
            {
                if (!ValidName(bone.transform.name))
                {
                    continue;
                }

                SkeletonMarkers.Add(bone.transform.name);
            }

        }

        /// <summary>
        /// Builds the file from the buffered frames; the order is parameters, then Open, then one
        /// WriteFloatFrame per frame, then Close.
        /// </summary>
        private void Write(string fullExportName)
        {
            writer = new C3dWriter(true);
            writer.SetParameter("POINT:LABELS", SkeletonMarkers.ToArray());
            // Rate is frames divided by the last key time; for example, 300 frames ending at time
            // 5 give 60. With no frames, both are zero and the float division yields NaN.
            writer.SetParameter("POINT:RATE", TwoDimValues.Count / time);
            writer.FrameRate = CloneExportOptions.bvhFps;
            // The marker count is narrowed to short, as the writer's property expects.
            writer.PointsCount = (short)SkeletonMarkers.Count;
            writer.Open(fullExportName + ".c3d");
            foreach (List<Vector3C3D> list in TwoDimValues)
            {
                writer.WriteFloatFrame(list.ToArray());
            }

            writer.Close();
        }

        /// <summary>
        /// True only when no ignore prefix matches the start of the name; a repeated prefix in the
        /// list does not change the result.
        /// </summary>
        private bool ValidName(string name)
            => ignoreNames.Count(name.StartsWith) == 0;

        public void Dispose()
        {
        }

        /// <summary>
        /// Any exception from Write is caught and reported to the user as an error notification
        /// rather than thrown to the caller.
        /// </summary>
        public void Export(string fullExportName)
        {
            try
            {
                Write(fullExportName);
            }
            catch (Exception)
            {
                NotificationManager.I.ShowNotification(new NotificationOptions("Failed to write file", 5,
                    false) { type = NotificationType.ERROR });
            }
        }
    }

    /// <summary>
    /// One cell of a CSV row: value is tagged with its ValueType so that later passes can find
    /// placeholders and decide which cells to drop.
    /// </summary>
    public struct ValueVariables
    {
        public ValueType type;
        public float value;
        public Vector3 rotation;

        /// <summary>
        /// Placeholders are created with only a type, so value stays 0 until BufferAllValues
        /// replaces them.
        /// </summary>
        public ValueVariables(ValueType type, float value = 0, Vector3 rotation = default)
        {
            this.type = type;
            this.value = value;
            this.rotation = rotation;
        }
    }
    /// <summary>
    /// Writes selected joint angles, plus optional positions and their first and second time
    /// derivatives, as CSV rows after a header.
    /// </summary>
    public class CSVExporter : IHumanoidCSVExporter
    {
        /// <summary>
        /// Key is the rig bone name. Index 0 is the segment name used for position columns, index 1
        /// is the joint name used for angle columns, and indices 2 to 4 label the three rotation
        /// axes in order.
        /// </summary>
        private readonly Dictionary<string, string[]> includeNames = new Dictionary<string, string[]>
        {
            //This dictionary decides which bones we clone, and how we normalize them as according to the specifications we want.
            {"Hips",new [] {"Pelvis", "Pelvis",  "extension", "lateral_flexion_rotation", "axial_rotation"}},
            {"LeftThigh",new [] {"LeftUpperLeg", "LeftHip",  "flexion", "adduction", "external_rotation"}},
            {"LeftShin",new [] {"LeftLowerLeg", "LeftKnee",  "flexion", "adduction", "external_rotation"}},
            {"LeftFoot",new [] {"LeftFoot", "LeftAnkle",  "dorsiflexion", "inversion", "internal_rotation"}},
            {"RightThigh",new [] {"RightUpperLeg",  "RightHip", "flexion", "adduction", "external_rotation"}},
            {"RightShin",new [] {"RightLowerLeg", "RightKnee",  "flexion", "adduction", "external_rotation"}},
            {"RightFoot",new [] {"RightFoot",  "RightAnkle", "dorsiflexion", "inversion", "internal_rotation"}},
            {"Spine4",new [] {"Chest", "Thorax"   , "extension", "lateral_flexion_rotation", "axial_rotation"}},
            {"LeftShoulder",new [] {"LeftShoulder",  "LeftScapula", "protraction", "medial_rotation", "posterior_tilt"}},
            {"LeftArm",new [] {"LeftUpperArm","LeftShoulder",  "flexion", "abduction", "external_rotation"}},
            {"LeftForeArm" ,new [] {"LeftForeArm" , "LeftElbow" ,  "flexion", "abduction", "pronation"}},
            {"LeftHand",new [] {"LeftHand" , "LeftWrist",  "flexion", "abduction", "pronation"}},
            {"RightShoulder",new [] {"RightShoulder", "RightScapula", "protraction", "medial_rotation", "posterior_tilt"}},
            {"RightArm",new [] {"RightUpperArm", "RightShoulder",  "flexion", "abduction", "external_rotation"}},
            {"RightForeArm" ,new [] {"RightForeArm" , "RightElbow" , "flexion", "abduction", "pronation"}},
            {"RightHand",new [] {"RightHand" , "RightWrist",  "flexion", "abduction", "pronation"}},
            {"Head",new [] {"Head"   , "Neck"  ,  "flexion", "left-ward_tilt", "right-ward_rotation"}}
        };

        #region IExporter implementation

        private readonly StringBuilder buffer = new StringBuilder();
        /// <summary>
        /// Last unwrapped angles written for each arm. They start at zero and are only updated from
        /// the second frame on.
        /// </summary>
        private Vector3 LastRightArmValues;
        private Vector3 LastLeftArmValues;

        /// <summary>
        /// Number of frame steps in the moving window for derivatives; with 10, each derivative
        /// averages up to 10 differences centred on its frame.
        /// </summary>
        private int movingFrameIntegral = 10;

        private SkeletonRig skeletonRig;

        /// <summary>
        /// Only InitCSV sets this, and AddKeys, Clone and BufferAllValues all read it, so InitCSV
        /// must be used instead of Init.
        /// </summary>
        private CSVOptions csvOptions;

        /// <summary>
        /// Time of the first frame; it is subtracted so that the first timestamp is 0, and frames
        /// at or before it count as the first frame.
        /// </summary>
        private float FirstFrameTime = 1f / CloneExportOptions.bvhFps;
        
        public ExporterType Target { get; } = ExporterType.CSV;

        public void CreateFace(string name, bool createParent)
        {
        }

        public void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
        }

        public void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            this.skeletonRig = skeletonRig;
        }

        public void InitCSV(SkeletonRig skeletonRig, bool useRoot, CSVOptions csvOptions)
        {
            this.skeletonRig = skeletonRig;
            this.csvOptions = csvOptions;
        }

        /// <summary>
        /// Builds one row per frame. Cell 0 is the timestamp. Each included bone then adds groups
        /// of three cells in the same order as the header: position, velocity, acceleration,
        /// rotation, angular velocity, angular acceleration.
        /// </summary>
        public void AddKeys(float time, int frame)
        {
            List<ValueVariables> values = new List<ValueVariables>();
            values.Add(new ValueVariables(ValueType.TimeStamp, time - FirstFrameTime));
            foreach (TransformRelative bone in skeletonRig.GetAllBonesTranformRelative(includeRoot: true))
            {
                Transform transform = bone.transform;
                if (!ValidName(transform.name))
                {
                    continue;
                }

                // Position is added even when only velocity or acceleration is requested, because
                // derivatives read the group three cells earlier; the unrequested groups are
                // dropped when rows are written.
                if (csvOptions.usePosition || csvOptions.useVelocity || csvOptions.useAcceleration)
                {
                    // Reads the world position of the bone's first child, so every included bone
                    // needs at least one child.
                    Transform posTransform = transform.GetChild(0).transform;
                    values.Add(new ValueVariables(ValueType.Position, posTransform.position.x));
                    values.Add(new ValueVariables(ValueType.Position, posTransform.position.y));
                    values.Add(new ValueVariables(ValueType.Position, posTransform.position.z));
                    
                    if (csvOptions.useVelocity || csvOptions.useAcceleration)
                    {
                        values.Add(new ValueVariables(ValueType.Velocity));
                        values.Add(new ValueVariables(ValueType.Velocity));
                        values.Add(new ValueVariables(ValueType.Velocity));
                        
                        if (csvOptions.useAcceleration)
                        {
                            // The first frame gets HardCode cells, which no later pass replaces,
                            // so its acceleration columns stay 0.
                            if (time > FirstFrameTime)
                            {
                                values.Add(new ValueVariables(ValueType.Acceleration));
                                values.Add(new ValueVariables(ValueType.Acceleration));
                                values.Add(new ValueVariables(ValueType.Acceleration));
                            }
                            else
                            {
                                values.Add(new ValueVariables(ValueType.HardCode));
                                values.Add(new ValueVariables(ValueType.HardCode));
                                values.Add(new ValueVariables(ValueType.HardCode));
                            }
                        }
                    }
                }
                
                
                // CoordinateSystems supplies the three angles that fill the rotation columns.
                Vector3 v3EulerAnglesZXY = transform.GetComponent<CoordinateSystems>().GetRotation();
                // Only the arms are unwrapped frame to frame, so their angles stay continuous past
                // ±180 instead of jumping by 360.
                if (time > FirstFrameTime && (transform.name.Equals("LeftArm") || transform.name.Equals("RightArm")))
                {
                    Vector3 lastValue = default;
                    if (transform.name.Equals("LeftArm"))
                    {
                        lastValue = LastLeftArmValues;
                    }
                    else
                    {
                        lastValue = LastRightArmValues; 
                    }

                    // For example, last x = 170 and current x = -175 give 185.
                    float rotationX = SanitizeAxis(lastValue.x, v3EulerAnglesZXY.x);
                    values.Add(new ValueVariables(ValueType.Rotation, rotationX));

                    float rotationY = SanitizeAxis(lastValue.y, v3EulerAnglesZXY.y);
                    values.Add(new ValueVariables(ValueType.Rotation, rotationY));
                    
                    float rotationZ = SanitizeAxis(lastValue.z, v3EulerAnglesZXY.z);
                    values.Add(new ValueVariables(ValueType.Rotation, rotationZ));
                    // Stores the unwrapped values, so the next frame is compared against
                    // continuous angles rather than raw ones.
                    if (transform.name.Equals("LeftArm"))
                    {
                        LastLeftArmValues = new Vector3(rotationX, rotationY, rotationZ);
                    }
                    else
                    {
                        LastRightArmValues = new Vector3(rotationX, rotationY, rotationZ);
                    } 
                }
                else
                {
                    values.Add(new ValueVariables(ValueType.Rotation, v3EulerAnglesZXY.x));
                    values.Add(new ValueVariables(ValueType.Rotation, v3EulerAnglesZXY.y));
                    values.Add(new ValueVariables(ValueType.Rotation, v3EulerAnglesZXY.z));
                }

                // Angular velocity is kept whenever angular acceleration is wanted, because
                // angular acceleration is computed from it three cells earlier.
                if (csvOptions.useAngularVelocity || csvOptions.useAngularAcceleration)
                {
                    values.Add(new ValueVariables(ValueType.AngularVelocity));
                    values.Add(new ValueVariables(ValueType.AngularVelocity));
                    values.Add(new ValueVariables(ValueType.AngularVelocity));

                    if (csvOptions.useAngularAcceleration)
                    {
                        if (time > FirstFrameTime )
                        {
                            values.Add(new ValueVariables(ValueType.AngularAcceleration));
                            values.Add(new ValueVariables(ValueType.AngularAcceleration));
                            values.Add(new ValueVariables(ValueType.AngularAcceleration));
                        }
                        else
                        {
                            values.Add(new ValueVariables(ValueType.HardCode));
                            values.Add(new ValueVariables(ValueType.HardCode));
                            values.Add(new ValueVariables(ValueType.HardCode));
                        }
                    }
                }

            }

            TwoDimValues.Add(values);
        }

        /// <summary>
        /// Shifts the value by one turn at most when it lies more than 180 from lastValue; for
        /// example, last 170 and current -175 give 185.
        /// </summary>
        private float DesanitizeAngle(float lastValue, float currentValue)
        {
            
            if (currentValue < lastValue -180)
            {
                return (currentValue + 360);
            }
            if (currentValue > lastValue + 180)
            {
                return (currentValue - 360);
            }

            return currentValue;
        }
        
        /// <summary>
        /// Rows added by AddKeys, one per frame, which are kept until BufferAllValues turns them
        /// into text.
        /// </summary>
        private List<List<ValueVariables>> TwoDimValues = new List<List<ValueVariables>>();

        /// <summary>
        /// Replaces every placeholder with its derivative, then appends each row as text, dropping
        /// the helper groups that were not requested so that rows line up with the header Clone
        /// wrote.
        /// </summary>
        private  void BufferAllValues()
        {
            // Copies into jagged arrays so that struct cells can be replaced in place by index.
            ValueVariables[][] arrays = TwoDimValues.Select(a => a.ToArray()).ToArray();
            if (UsesCSVExtentions())
            {
                // Is 1 when the window size is odd, which widens the window by one row backwards;
                // with 10 it is 0.
                int oddInt = Convert.ToInt32(movingFrameIntegral % 2 == 1);
                // Velocities are finished for every row before accelerations are computed, because
                // each acceleration averages the velocities of neighbouring rows.
                if (csvOptions.useVelocity || csvOptions.useAcceleration)
                {
                    for (int i = 0; i < arrays.Length; i++)
                    {
                        for (int k = 0; k < arrays[i].Length; k++)
                        {
                            if (arrays[i][k].type.Equals(ValueType.Velocity))
                            {
                                arrays[i][k] = new ValueVariables(ValueType.Velocity, CalculateKineticValue(arrays, i, k, oddInt));
                            }
                        }
                    }
                    
                    if (csvOptions.useAcceleration)
                    {
                        for (int i = 0; i < arrays.Length; i++)
                        {
                            for (int k = 0; k < arrays[i].Length; k++)
                            {
                                if (arrays[i][k].type.Equals(ValueType.Acceleration))
                                {
                                    arrays[i][k] = new ValueVariables(ValueType.Acceleration, CalculateKineticValue(arrays, i, k, oddInt));
                                }
                            }
                        }
                    }
                }

                // Angular velocity uses the unwrapping version so that a crossing of ±180 is not
                // read as a near-full turn.
                if (csvOptions.useAngularVelocity || csvOptions.useAngularAcceleration)
                {
                    for (int i = 0; i < arrays.Length; i++)
                    {
                        for (int k = 0; k < arrays[i].Length; k++)
                        {
                            if (arrays[i][k].type.Equals(ValueType.AngularVelocity))
                            {
                                arrays[i][k] = new ValueVariables(ValueType.AngularVelocity,
                                    CalculateAngularVelocity(arrays, i, k, oddInt));
                            }
                        }
                    }
                    
                    if (csvOptions.useAngularAcceleration)
                    {
                        for (int i = 0; i < arrays.Length; i++)
                        {
                            for (int k = 0; k < arrays[i].Length; k++)
                            {
                                if (arrays[i][k].type.Equals(ValueType.AngularAcceleration))
                                {
                                    // Angular acceleration differences angular velocities
                                    // directly, since those values do not wrap.
                                    arrays[i][k] = new ValueVariables(ValueType.AngularAcceleration,
                                        CalculateKineticValue(arrays, i, k, oddInt));
                                }
                            }
                        }
                    }
                }
            }

            // Each row's first cell is the timestamp.
            foreach (ValueVariables[] entry in arrays)
            {
                bool first = true;
                foreach (ValueVariables vars in entry)
                {
                    ValueVariables variables = vars;
                    // These three filters drop the groups that exist only as inputs for
                    // derivatives; acceleration and HardCode cells are only present when
                    // requested, so they are never dropped.
                    if (csvOptions.usePosition == false && variables.type.Equals(ValueType.Position))
                    {
                        continue;
                    }
                    if (csvOptions.useVelocity == false && variables.type.Equals(ValueType.Velocity))
                    {
                        continue;
                    }
                
                    if (csvOptions.useAngularVelocity == false && variables.type.Equals(ValueType.AngularVelocity))
                    {
                        continue;
                    }
                    if (first)
                    {
                        //first value is time, which shouldnt be cut off.
                        buffer.Append(Mathf.RoundToInt(variables.value)).Append(",");
                        first = false;
                    }
                    else
                    {
                        // NaN values are written as 0.
                        buffer.Append(float.IsNaN(variables.value) ? default : variables.value).Append(",");
                    }
                }
                // Removes the trailing comma; every row has at least the timestamp, so a comma is
                // always there.
                buffer.Length--;
                buffer.Append("\n");
            }
        }

        /// <summary>
        /// Averages the finite differences of the same axis three cells back (the preceding group)
        /// over the window rows, with time taken from cell 0.
        /// </summary>
        private float CalculateKineticValue(ValueVariables[][] arrays, int i, int k, int oddInt)
        {
            // For example, with n = 30 rows and window 10: i = 20 gives rows 15 to 25; i = 2 gives
            // 0 to 7; i = 29 gives 24 to 29.
            GetTopAndBottomLine(arrays, i, oddInt, out int topLine, out int bottomLine);

            float velocity = 0;
                
            for (int j = topLine; j < bottomLine; j++)
            {
                velocity += CalculateKineticValueOverTime(arrays[j][k - 3].value, arrays[j + 1][k - 3].value, arrays[j][0].value, arrays[j + 1][0].value);
            }

            // A window that collapses to one row, as with a single frame, has no differences, so
            // the result is 0.
            if (bottomLine == topLine)
            {
                return 0;
            }

            velocity /= (bottomLine - topLine);
            return velocity;
        }

        /// <summary>
        /// Same windowed average as CalculateKineticValue, except the later angle is first
        /// unwrapped against the earlier one; for example, 179 to -179 becomes 179 to 181, a change
        /// of +2 rather than -358.
        /// </summary>
        private float CalculateAngularVelocity(ValueVariables[][] arrays, int i, int k, int oddInt)
        {
            GetTopAndBottomLine(arrays, i, oddInt, out int topLine, out int bottomLine);

            float velocity = 0;
                
            for (int j = topLine; j < bottomLine; j++)
            {
                velocity += CalculateKineticValueOverTime(arrays[j][k - 3].value,
                    SanitizeAxis(arrays[j][k - 3].value, arrays[j + 1][k - 3].value), arrays[j][0].value,
                    arrays[j + 1][0].value);
            }

            if (bottomLine == topLine)
            {
                return 0;
            }

            velocity /= (bottomLine - topLine);
            return velocity;
        }

        private void GetTopAndBottomLine(ValueVariables[][] arrays, int i, int oddInt, out int topLine, out int bottomLine)
        {
            // For window 9 (oddInt = 1) and i = 20, this gives top 15 and bottom 24, so there are
            // 9 differences.
            topLine = i - (movingFrameIntegral / 2) - oddInt;
            bottomLine = i + (movingFrameIntegral / 2);
                    
            // Also moves past rows whose timestamp equals the next row's, so the first difference
            // never divides by a zero time step.
            while (topLine < 0 || (topLine < arrays.Length - 1 && arrays[topLine][0].Equals(arrays[topLine+1][0])))
            {
                //this makes sure where in the beginning to not go to the very beginning key
                //as well as the duplicate key
                topLine = topLine + 1;
            }

            // Clamps the window to the last row so that j + 1 stays in range.
            while (bottomLine > arrays.Length-1)
            {
                bottomLine = bottomLine - 1;
            }
        }

        /// <summary>
        /// Slope between two samples. The time difference is divided by 1000, so with timestamps in
        /// milliseconds the result is per second; for example, 1.0 to 1.5 over 100 to 116 gives
        /// 31.25.
        /// </summary>
        private float CalculateKineticValueOverTime(float startP, float endP, float startT, float endT)
        {
            return (endP - startP) / ((endT - startT) / 1000);
        }

        /// <summary>
        /// Vector form: unwraps each Euler axis, then divides the change by the time step in the
        /// same way.
        /// </summary>
        private Vector3 CalculateAngularVelocityOverTime(Vector3 startQ, Vector3 endQ, float startT, float endT)
        {
            return SanitizeEulerAndGetAngle(startQ, endQ) / ((endT - startT) / 1000);
        }

        /// <summary>
        /// Returns the per-axis change from previous to value after each axis has been unwrapped.
        /// </summary>
        private static Vector3 SanitizeEulerAndGetAngle(Vector3 previous, Vector3 value)
        {
            Vector3 quat =
                new Vector3(
                    SanitizeAxis(previous.x, value.x),
                    SanitizeAxis(previous.y, value.y),
                    SanitizeAxis(previous.z, value.z)
                );
            return quat - previous;
        }

        /// <summary>
        /// Returns value moved by whole turns of 360 until it lies within 180 of previous; for
        /// example, previous 170 and value -175 give 185, and previous -170 and value 175 give
        /// -185.
        /// </summary>
        private static float SanitizeAxis(float previous, float value)
        {
            // Differences of exactly 180 fail this test but also fail the loop tests below, so the
            // value comes back unchanged.
            if (Mathf.Abs(previous - value) < 180)
            {
                return value;
            }

            if (previous > value)
            {
                float toReturn = value;
                while (Mathf.Abs(toReturn - previous) > 180)
                {
                    toReturn += 360;
                }

                return toReturn;
            }
            else
            {
                float toReturn = value;
                while (Mathf.Abs(toReturn - previous) > 180)
                {
                    toReturn -= 360;
                }

                return toReturn;
            }
        }


        public void AddKeysTPose(float time)
        {
        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
        }
        #endregion

        /// <summary>
        /// Writes the header row. It must run after InitCSV and before any AddKeys, because rows
        /// are appended to the same buffer after it.
        /// </summary>
        public void Clone()
        {
            buffer.Append("Timestamp,");
            foreach (TransformRelative bone in skeletonRig.GetAllBonesTranformRelative(includeRoot: true))
            {
                Transform transform = bone.transform;
                
                if (!ValidName(transform.name))
                {
                    continue;
                }

                // ValidName has already confirmed that the bone is a key, so these lookups cannot
                // miss.
                string humanName = includeNames[transform.name][0];
                string eulerName = includeNames[transform.name][1];

                if (csvOptions.usePosition)
                {
                    // For example, LeftThigh gives the column LeftUpperLeg_position_x.
                    buffer.Append(humanName).Append("_position").Append("_x,");
                    buffer.Append(humanName).Append("_position").Append("_y,");
                    buffer.Append(humanName).Append("_position").Append("_z,");
                }

                if (csvOptions.useVelocity)
                {
                    buffer.Append(humanName).Append("_velocity").Append("_x,");
                    buffer.Append(humanName).Append("_velocity").Append("_y,");
                    buffer.Append(humanName).Append("_velocity").Append("_z,");
                }

                if (csvOptions.useAcceleration)
                {
                    buffer.Append(humanName).Append("_acceleration").Append("_x,");
                    buffer.Append(humanName).Append("_acceleration").Append("_y,");
                    buffer.Append(humanName).Append("_acceleration").Append("_z,");
                }
                
                // Rotation columns are always present; for example, LeftThigh gives
                // LeftHip_flexion.
                buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][2]).Append(",");
                buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][3]).Append(",");
                buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][4]).Append(",");

                if (csvOptions.useAngularVelocity)
                {
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][2]).Append("_velocity,");
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][3]).Append("_velocity,");
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][4]).Append("_velocity,");
                }

                if (csvOptions.useAngularAcceleration)
                {
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][2])
                        .Append("_acceleration,");
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][3])
                        .Append("_acceleration,");
                    buffer.Append(eulerName).Append("_").Append(includeNames[transform.name][4])
                        .Append("_acceleration,");
                }
            }

            // Drops the trailing comma left by the last column.
            buffer.Length--;
            buffer.Append("\n");
        }
        /// <summary>
        /// Only exact key matches count, unlike the prefix test used by the C3D exporter.
        /// </summary>
        private bool ValidName(string name)
            => includeNames.Any(x => x.Key.Equals(name));

        /// <summary>
        /// When this is false, there is nothing to derive, and BufferAllValues writes only
        /// timestamps and rotations.
        /// </summary>
        private bool UsesCSVExtentions()
        {
            return csvOptions.usePosition || csvOptions.useVelocity || csvOptions.useAcceleration || csvOptions.useAngularVelocity || csvOptions.useAngularAcceleration;
        }
        
        /// <summary>
        /// Clears only the text buffer.
        /// </summary>
        public void Dispose()
        {
            buffer.Clear();
        }

        /// <summary>
        /// BufferAllValues runs outside the try, so only failures of the file write itself are
        /// shown as a notification.
        /// </summary>
        public void Export(string fullExportName)
        {
            BufferAllValues();
            try
            {
                File.WriteAllText(fullExportName + ".csv", buffer.ToString());
            }
            catch (Exception)
            {   
                NotificationManager.I.ShowNotification(new NotificationOptions("Failed to write file", 5,
                    false) { type = NotificationType.ERROR });
            }
        }
    }

    /// <summary>
    /// Writes the world position and rotation of every transform under a root as CSV, appending
    /// text directly during recording.
    /// </summary>
    public class CSVObjectExporter : IObjectExporter
    {
        #region IExporter implementation

        private readonly StringBuilder buffer = new StringBuilder();
        private Transform transform;
        private int depth;
        /// <summary>
        /// Transforms with these exact names are left out of both the header and the rows.
        /// </summary>
        private List<string> _ignored = new List<string>(){
            "VRInputPlayback"
        };

        public ExporterType Target { get; } = ExporterType.CSVObject;

        public void CreateFace(string name, bool createParent)
        {
        }

        public void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
        }

        /// <summary>
        /// The depth value is passed to the hierarchy enumeration in both Clone and AddKeys.
        /// </summary>
        public void Init(Transform target, int depth, float fps)
        {
            transform = target;
            this.depth = depth;
        }

        /// <summary>
        /// Enumerates the hierarchy exactly as Clone does, so the seven values per transform line
        /// up with the header as long as the hierarchy is unchanged.
        /// </summary>
        public void AddKeys(float time, int frame)
        {
            // Timestamp relative to the first frame, rounded to a whole number.
            buffer.Append(Mathf.RoundToInt(time - FirstFrameTime)).Append(",");
            foreach (Transform bone in new HierarchyEnumerator(transform,
                new List<Transform>(),
                depth))
            {
                if (_ignored.Contains(bone.name))
                {
                    continue;
                }

                buffer.Append(bone.position.x).Append(",");
                buffer.Append(bone.position.y).Append(",");
                buffer.Append(bone.position.z).Append(",");
                // Rotation is written as the four quaternion components, in x, y, z, w order.
                buffer.Append(bone.rotation.x).Append(",");
                buffer.Append(bone.rotation.y).Append(",");
                buffer.Append(bone.rotation.z).Append(",");
                buffer.Append(bone.rotation.w).Append(",");
            }

            buffer.Length--;
            buffer.Append("\n");
        }

        /// <summary>
        /// Recomputed on every access, so it follows the current bvhFps value.
        /// </summary>
        private static float FirstFrameTime => 1f / CloneExportOptions.bvhFps;

        public void AddKeysTPose(float time)
        {
        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
        }
        #endregion

        /// <summary>
        /// Header row with seven columns per transform, for example Root_P_x through Root_Q_w; it
        /// must be written before any AddKeys.
        /// </summary>
        public void Clone()
        {
            buffer.Append("Timestamp,");
            foreach (Transform bone in new HierarchyEnumerator(transform,
                new List<Transform>(),
                depth))
            {
                if (_ignored.Contains(bone.name))
                {
                    continue;
                }

                buffer.Append(bone.name).Append("_P").Append("_x,");
                buffer.Append(bone.name).Append("_P").Append("_y,");
                buffer.Append(bone.name).Append("_P").Append("_z,");
                buffer.Append(bone.name).Append("_Q").Append("_x,");
                buffer.Append(bone.name).Append("_Q").Append("_y,");
                buffer.Append(bone.name).Append("_Q").Append("_z,");
                buffer.Append(bone.name).Append("_Q").Append("_w,");
            }

            buffer.Length--;
            buffer.Append("\n");
        }

        public void Dispose()
        {
            buffer.Clear();
        }

        /// <summary>
        /// Writes the buffer as-is, with no exception handling, so file errors reach the caller.
        /// </summary>
        public void Export(string fullExportName)
        {
            File.WriteAllText(fullExportName + ".csv", buffer.ToString());
        }
    }
    #endregion
}
