/*
 * Exports a short synthetic take of one humanoid actor to C3D, CSV, raw sensor CSV, FBX and BVH,
 * then reads each file back. The checks cover joint positions, knee flexion, sensor values, bone
 * names and key counts. ExportTake builds the whole scene, feeds frames through the actor's
 * FiltersApplied while the static CloneExportOptions say an export is running, and then calls
 * FinishExport to write the file into a fresh temporary folder. Each test deletes that folder
 * itself. The static export options and RawPlayback.currentRecording are set and then cleared
 * again, so each test leaves them as it found them. ReadC3d decodes only the labels and float
 * points a check needs.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DefaultNamespace;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Filters
{
    /// <summary>
    /// The static export options and the Player are shared, so these tests must not run in parallel
    /// with the other "Player" tests.
    /// </summary>
    [Collection("Player")]
    public class CloneExportTests
    {

        /// <summary>
        /// Creates a ScriptableObject variable asset that already holds the value, for wiring into
        /// serialized fields.
        /// </summary>
        static T Asset<T, TV>(TV value) where T : Variable<TV>
        {
            var v = ScriptableObject.CreateInstance<T>();
            v.Value = value;
            return v;
        }

        /// <summary>
        /// SetParent with false keeps the local values, so local is taken relative to the parent
        /// and not to the world.
        /// </summary>
        static Transform Bone(string name, Transform parent, Vector3 local)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent, false);
            t.localPosition = local;
            return t;
        }

        // A take of one actor exported the way the export panel runs it: the options component,
        // the actor's CloneActor keying every frame after the filters, the exporter the factory
        // picks for the format, and the file written when the take ends.
        static (string dir, Transform shin, Vector3[] positions, float[] knee) ExportTake(CloneActor.ExportType type, float fps = 10f, int frames = 5, float frameTime = 0)
        {
            Player.Reset();
            // A new GUID folder per call keeps tests from reading each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "studio-export-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            var targets = ScriptableObject.CreateInstance<DataSourceExportTargetOption>();
            // A single target, this actor with its root included, matches the skeleton target
            // index 0 wired below.
            targets.Add(new SkeletonTargetOption { name = "This actor", enumValue = SkeletonTarget.THIS_ACTOR, use = true, useRoot = true });

            var optionsGo = new GameObject("ExportOptions");
            optionsGo.SetActive(false);
            var options = optionsGo.AddComponent<CloneExportOptions>();
            Wire(options, "_fps", Asset<FloatVariable, float>(fps));
            Wire(options, "_hierarchy", Asset<BoolVariable, bool>(false));
            Wire(options, "_skeletonTarget", Asset<IntVariable, int>(0));
            Wire(options, "_version", Asset<IntVariable, int>(0));
            Wire(options, "skeletonOptions", targets);
            optionsGo.SetActive(true);

            var managerGo = new GameObject("ActorsManager");
            managerGo.SetActive(false);
            var manager = managerGo.AddComponent<ActorsManager>();
            // Pool sizes of 0 mean the manager pre-creates no actors, so the one playback actor
            // added below is the only one.
            manager.livePoolSize = 0;
            manager.playbackPoolSize = 0;
            manager.liveActorsData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            manager.livePlaybackData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            managerGo.SetActive(true);

            var actorGo = new GameObject("Actor");
            actorGo.SetActive(false);
            var actor = actorGo.AddComponent<SmartsuitStudioActor>();
            actor.HubID = "Anna";
            actor.isPlayback = true;
            manager.playbackActors.Add(actor);

            var rig = Bone("Rig", actorGo.transform, Vector3.zero);
            // The hips stand 1 m up, the thigh 0.1 m to the side, and the shin and the foot each
            // 0.45 m lower down the chain.
            var hips = Bone("Hips", rig, new Vector3(0, 1, 0));
            var thigh = Bone("LeftThigh", hips, new Vector3(-0.1f, 0, 0));
            var shin = Bone("LeftShin", thigh, new Vector3(0, -0.45f, 0));
            var foot = Bone("LeftFoot", shin, new Vector3(0, -0.45f, 0));
            Bone("LeftToe", foot, new Vector3(0, 0, 0.1f));
            // Only these four bones get CoordinateSystems, not the rig or the toe.
            foreach (var b in new[] { hips, thigh, shin, foot })
            {
                b.gameObject.AddComponent<Jalvorix.Smartsuit.Studio.Exporters.CoordinateSystems>();
            }
            var animator = rig.gameObject.AddComponent<Animator>();
            // The human avatar maps the Unity humanoid names onto the rig's own bone names, which
            // the exporters then write.
            animator.avatar = AvatarBuilder.BuildHumanAvatar(rig.gameObject, new HumanDescription
            {
                human = new[]
                {
                    new HumanBone { humanName = "Hips", boneName = "Hips" },
                    new HumanBone { humanName = "LeftUpperLeg", boneName = "LeftThigh" },
                    new HumanBone { humanName = "LeftLowerLeg", boneName = "LeftShin" },
                    new HumanBone { humanName = "LeftFoot", boneName = "LeftFoot" },
                    new HumanBone { humanName = "LeftToes", boneName = "LeftToe" },
                }
            });
            var personality = rig.gameObject.AddComponent<Personality>();
            Wire(personality, "animator", animator);
            personality.Actor = actor;
            // The clone writes into dir under the project name "Dance".
            var clone = rig.gameObject.AddComponent<CloneActor>();
            Wire(clone, "skeletonOptions", targets);
            clone.currentSolution.Value = new Solution { path = dir };
            clone.currentProjectFile.Value = new ProjectFile { projectName = "Dance" };
            actorGo.SetActive(true);
            // Two ticks let the newly active components run their start-up before the first frame
            // arrives.
            Player.Tick(0.02f);
            Player.Tick(0.02f);

            RawPlayback.currentRecording = new RecInfo { fullpath = Path.Combine(dir, "Take1.srec") };
            CloneExportOptions.filename = dir;
            CloneExportOptions.region = null;
            CloneExportOptions.exportType = type;
            // _Cloning stays true only for the frame loop, and it is set back to false after
            // FinishExport.
            CloneExportOptions._Cloning = true;

            var positions = new Vector3[frames];
            var knee = new float[frames];
            for (int k = 0; k < frames; k++)
            {
                // The take: the hips travel forward and the knee bends 10 degrees more each frame.
                hips.localPosition = new Vector3(0, 1, 0.2f * k);
                shin.localRotation = Quaternion.Euler(10f * k, 0, 0);
                // Turning the shin does not move its own origin, so for k = 2 it sits at (-0.1,
                // 0.55, 0.4).
                positions[k] = shin.position;
                knee[k] = 10f * k;
                // With no frameTime the times are 0, 0.15, 0.25, 0.35 and 0.45, each midway
                // between the 0.1 s keys of 10 fps; with 1/16 they are 0, 0.0625, 0.125 and so on.
                var hub = new Frame { state = new SuitDataState { isPlayback = true, playbackTime = frameTime > 0 ? frameTime * k : k == 0 ? 0 : 0.1f * k + 0.05f } };
                // The hips sensor as the suit sent it: accelerating 1 m/s² more each frame.
                hub.sensors = new[] { new MCU { addr = 160, quaternion = new Quaternion(0, 0, 0, 1), acceleration = new Vector3(k, 0, 0) } };
                actor.CurrentState = hub;
                // The state is set before FiltersApplied, so the clone keys the frame it has just
                // been given.
                actor.FiltersApplied(ref hub);
            }
            // FinishExport writes the file; the statics are cleared only after it.
            clone.FinishExport();
            CloneExportOptions._Cloning = false;
            RawPlayback.currentRecording = null;
            return (dir, shin, positions, knee);
        }

        [Fact]
        public void C3dExportWritesTheJointPositionsOfEveryFrame()
        {
            var (dir, _, positions, _) = ExportTake(CloneActor.ExportType.ET_C3D);

            string file = Directory.GetFiles(dir, "*.c3d").Single();
            var c3d = ReadC3d(File.ReadAllBytes(file));
            Directory.Delete(dir, true);

            // The first frame only starts the clock; every later frame is one key.
            Assert.Equal(positions.Length - 1, c3d.frames.Length);
            int shin = System.Array.IndexOf(c3d.labels, "LeftShin");
            Assert.True(shin >= 0);
            for (int k = 1; k < positions.Length; k++)
            {
                // Frame k of the take is row k - 1 in the file, because frame 0 writes no key.
                var p = c3d.frames[k - 1][shin];
                // Millimetres, with height as the C3D z axis.
                Assert.Equal(positions[k].x * 1000f, p.x, 1);
                Assert.Equal(positions[k].z * 1000f, p.y, 1);
                Assert.Equal(positions[k].y * 1000f, p.z, 1);
            }
        }

        [Fact]
        public void CsvExportWritesTheJointAnglesOfEveryFrame()
        {
            var (dir, _, _, knee) = ExportTake(CloneActor.ExportType.ET_CSV);

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "*.csv").Single());
            Directory.Delete(dir, true);
            string[] header = lines[0].Split(',');
            int flexion = System.Array.IndexOf(header, "LeftKnee_flexion");
            // The flexion column is not the first column.
            Assert.True(flexion > 0);
            Assert.Equal(knee.Length - 1, lines.Length - 1);
            for (int k = 1; k < knee.Length; k++)
            {
                // Each row is compared to two decimal places against 10 degrees times its frame
                // index.
                Assert.Equal(knee[k], float.Parse(lines[k].Split(',')[flexion]), 2);
            }
        }

        // A take at 16 fps exported at 8 fps keys every other frame, each once.
        [Fact]
        public void CsvExportAtHalfTheTakesRateKeysEveryOtherFrame()
        {
            // At 8 fps the keys fall every 0.125 s; with frames 1/16 s apart those are frames 2,
            // 4, 6 and 8, so the expected knee values are 20, 40, 60 and 80.
            var (dir, _, _, knee) = ExportTake(CloneActor.ExportType.ET_CSV, 8f, 9, 1f / 16);

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "*.csv").Single());
            Directory.Delete(dir, true);
            int flexion = System.Array.IndexOf(lines[0].Split(','), "LeftKnee_flexion");
            Assert.Equal(new[] { knee[2], knee[4], knee[6], knee[8] },
                lines.Skip(1).Select(l => (float)System.Math.Round(float.Parse(l.Split(',')[flexion]), 2)));
        }

        [Fact]
        public void RawCsvExportWritesTheSuitsSensorsOfEveryFrame()
        {
            ExportTake(CloneActor.ExportType.ET_RAW_CSV);
            // The tuple's dir is dropped here, and CloneExportOptions.filename still holds the
            // same folder.
            string[] lines = File.ReadAllLines(Directory.GetFiles(CloneExportOptions.filename, "*.rawcsv").Single());
            Directory.Delete(CloneExportOptions.filename, true);

            // One column group per sensor address: the quaternion first, then the acceleration.
            Assert.Equal("Timestamp,160_qx,160_qy,160_qz,160_qw,160_ax,160_ay,160_az", lines[0]);
            // Four rows, for frames 1 to 4.
            Assert.Equal(4, lines.Length - 1);
            for (int k = 1; k < lines.Length; k++)
            {
                string[] row = lines[k].Split(',');
                // Column 4 is qw, always 1, and column 5 is ax, which equals the frame index k.
                Assert.Equal("1", row[4]);
                Assert.Equal(k, float.Parse(row[5]));
            }
        }

        [Fact]
        public void FbxExportWritesTheActorsBonesAndTheirCurves()
        {
            // ASCII makes the file readable as text, and the format goes back to Binary because
            // the option is static.
            CloneExportOptions.format = CloneExporter.FBXFileFormat.ASCII;
            var (dir, _, _, _) = ExportTake(CloneActor.ExportType.ET_FBX);
            CloneExportOptions.format = CloneExporter.FBXFileFormat.Binary;

            string fbx = File.ReadAllText(Directory.GetFiles(dir, "*.fbx").Single());
            Directory.Delete(dir, true);
            foreach (var bone in new[] { "Hips", "LeftThigh", "LeftShin", "LeftFoot" })
            {
                Assert.Contains("\"Model::" + bone + "\"", fbx);
            }
            // The knee's curve: the T-pose key, then 10 degrees more each frame after the first.
            Assert.Contains("AnimationCurve:", fbx);
            // The pattern allows a leading minus, so a first key written as negative zero still
            // matches.
            Assert.Matches(@"KeyValueFloat: \*5 \{\s*a: -?0,10,20,30,40\s", fbx);
        }

        [Fact]
        public void BvhExportWritesTheHipsHierarchyAndEveryFrame()
        {
            var (dir, _, positions, _) = ExportTake(CloneActor.ExportType.ET_BVH);

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "*.bvh").Single());
            Directory.Delete(dir, true);
            Assert.Equal(new[] { "HIERARCHY", "ROOT Hips" }, lines.Take(2));
            int motion = System.Array.IndexOf(lines, "MOTION");
            // The T-pose key, then one key a frame after the first.
            Assert.Equal("Frames: " + positions.Length, lines[motion + 1]);
            // After MOTION come the "Frames:" line and one more header line, so the frame rows are
            // all the lines but those three.
            Assert.Equal(positions.Length, lines.Length - motion - 3);
            // The hips' position, in centimetres, leads the last frame.
            var hips = lines[^1].Split(' ').Take(3).Select(float.Parse).ToArray();
            // The last frame is k = 4: hips at 1 m high and 0.8 m forward, written as 100 and 80
            // centimetres.
            Assert.Equal(new[] { 0f, 100f, 80f }, hips.Select(v => (float)System.Math.Round(v, 3)));
        }

        // An FBX export without the root takes the hips as its root; the rig's own bone list,
        // which every later export with the root takes, keeps the hips under the root.
        [Fact]
        public void FbxExportWithoutTheRootLeavesTheRigsBoneListWhole()
        {
            Player.Reset();
            var root = new GameObject("Rig");
            // A two-bone rig: the hips 1 m above the root and the thigh one unit to the side.
            Bone("LeftThigh", Bone("Hips", root.transform, Vector3.up), Vector3.left);
            var animator = root.AddComponent<Animator>();
            animator.avatar = AvatarBuilder.BuildHumanAvatar(root, new HumanDescription
            {
                human = new[] { new HumanBone { humanName = "Hips", boneName = "Hips" }, new HumanBone { humanName = "LeftUpperLeg", boneName = "LeftThigh" } }
            });
            var rig = root.AddComponent<SkeletonRig>();
            Wire(rig, "animator", animator);
            Player.Tick(0.02f);

            // Init with false exports without the root at 30 fps; the asserts then check that the
            // rig's own list was left unchanged.
            new Jalvorix.Smartsuit.Studio.Exporters.FBXExporter().Init(rig, false, 30);
            // With the root included, index 0 is the root and index 1 must still be the hips,
            // parented to it and not flagged as root.
            var bones = rig.GetAllBonesTranformRelative(true);
            Assert.Equal("Hips", bones[1].transform.name);
            Assert.False(bones[1].isRoot);
            Assert.Same(bones[0], bones[1].parent);
        }

        // Reads back what a C3D reader needs: the point labels and the float frames.
        static (string[] labels, Vector3[][] frames) ReadC3d(byte[] bytes)
        {
            var r = new BinaryReader(new MemoryStream(bytes));
            int paramBlock = bytes[0];
            Assert.Equal(0x50, bytes[1]);
            // Header word 2 is the point count, word 8 is the last frame number, which serves as
            // the frame count, and the float at 12 is the scale, whose negative value means floats
            // are stored.
            int points = System.BitConverter.ToInt16(bytes, 2);
            int last = System.BitConverter.ToInt16(bytes, 8);
            float scale = System.BitConverter.ToSingle(bytes, 12);
            int dataStart = System.BitConverter.ToInt16(bytes, 16);
            Assert.True(scale < 0);

            string[] labels = null;
            int at = (paramBlock - 1) * 512 + 4;
            int pointGroup = 0;
            while (true)
            {
                // Each entry holds a signed name length, a signed id that is negative for groups,
                // the name, and then a 16-bit offset to the next entry.
                int nameLength = (sbyte)bytes[at];
                int id = (sbyte)bytes[at + 1];
                string name = Encoding.ASCII.GetString(bytes, at + 2, System.Math.Abs(nameLength));
                int offsetAt = at + 2 + System.Math.Abs(nameLength);
                int next = System.BitConverter.ToInt16(bytes, offsetAt);
                if (id < 0 && name == "POINT")
                {
                    pointGroup = -id;
                }
                else if (id == pointGroup && name == "LABELS")
                {
                    // This reads LABELS as a two-dimensional array: the first dimension is the
                    // label length and the second is the count, and the labels follow right after
                    // them.
                    int length = bytes[offsetAt + 4];
                    int count = bytes[offsetAt + 5];
                    labels = Enumerable.Range(0, count).Select(i => Encoding.ASCII.GetString(bytes, offsetAt + 6 + i * length, length).Trim()).ToArray();
                }
                // An offset of 0 ends the parameter list.
                if (next == 0)
                {
                    break;
                }
                at = offsetAt + next;
            }

            // Data blocks are also 512 bytes each, numbered from 1.
            r.BaseStream.Position = (dataStart - 1) * 512;
            var frames = new Vector3[last][];
            for (int f = 0; f < last; f++)
            {
                frames[f] = new Vector3[points];
                for (int p = 0; p < points; p++)
                {
                    frames[f][p] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    // The fourth float of each point is read and dropped.
                    r.ReadSingle();
                }
            }
            return (labels, frames);
        }
    }
}
