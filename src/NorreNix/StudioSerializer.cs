/*
 * Picks the right reader for body model profiles and recordings by inspecting each file. Profiles
 * are tried first as JSON text, then as the binary format, where a version number selects one of
 * five readers. Recordings are routed by the header version after a signature check. Writing
 * always goes through BodyModelSerializer5, so profiles saved here read back through the version 5
 * branch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit;
using Studio.Scripts.NorreNix.API;

namespace NorreNix
{
    public class StudioSerializer : StudioSerializer_v1_3
    {
        /// <summary>
        /// Searches subfolders too. Files whose name reads as empty are skipped, which drops models
        /// that failed to load: the default model has an empty name.
        /// </summary>
        public static List<BodyModel> ReadBodyModels(string folderPath, string extension)
        {
            var bodyModels = new List<BodyModel>();

            UnityEngine.Debug.LogWarning("Checking readbodymodels for : " + folderPath);
            // AllDirectories includes nested folders, and for extension ".x" the pattern becomes
            // "*.x".
            var files = Directory.GetFiles(folderPath, "*" + extension, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var body = ReadBodyModel(file);
                if (!string.IsNullOrEmpty(body.name))
                {
                    bodyModels.Add(body);
                }
            }
            return bodyModels;
        }

        public static BodyModel ReadBodyModel(string path)
        {
         
            // A missing file gives the default model without a path set, unlike the other
            // fallbacks below.
            if (!File.Exists(path))
            {
                return BodyModel.Default();
            }
            else if (File.ReadAllText(path).StartsWith("{\""))
            {
                // Only text starting with {" is tried as JSON, and the whole file is read as text
                // to test this; if parsing throws, control falls through to the binary readers
                // below.
                try
                {
                    
                    BodyModel model = UnityEngine.JsonUtility.FromJson<BodyModel>(File.ReadAllText(path));
                    model.absolutePath = path; 
                    return model;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning("Not a json profile");
                }
            }

            try
            {
                // The version is read from the header that follows the profile signature, and
                // versions 1 to 5 each have their own reader.
                var version = StudioSerializer_v1_1.ReadFileVersion(path, StudioSerializer_v1_0.profiles_magic_number);

                UnityEngine.Debug.Log(string.Format("Reading body model with version: {0}", version));
                BodyModel model = BodyModel.Default();
                switch (version)
                {
                    case 1:
                        model = StudioSerializer_v1_1.ReadBodyModel(path);
                        break;
                    case 2:
                        model = StudioSerializer_v1_2.ReadBodyModel_v1_2(path);
                        break;
                    case 3:
                        model = StudioSerializer_v1_3.ReadBodyModel_v1_3(path);
                        break;
                    case 4:
                        model = BodyModelSerializer4.ReadBodyModel(path);
                        break;
                    case 5:
                        model = BodyModelSerializer5.ReadBodyModel(path);
                        break;

                    // An unknown version still returns the default model, with its path set below.
                    default:
                        UnityEngine.Debug.LogError("Unknown serialized version for " + path);
                        break;
                }
                // The path is set here for every branch, even for readers that already set it.
                model.absolutePath = path;
                return model;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Not a binary profile");    
                // this is not a legacy binary

            }
            // Reached when reading the version or any versioned reader throws. The returned
            // default model carries the path, and its empty name makes ReadBodyModels skip it.
            BodyModel modelRes = BodyModel.Default();
            modelRes.absolutePath = path;
            return modelRes;
        }
        /// <summary>
        /// The new modifier hides the base class's WriteBodyModel, so calls made through this class
        /// always write format version 5.
        /// </summary>
        public static new void WriteBodyModel(string path, BodyModel profile)
        {
            BodyModelSerializer5.WriteBodyModel(path, profile);
        }
        /// <summary>
        /// Only the two recording versions named here are checked; any other version gets status 2
        /// and a message naming the supported version.
        /// </summary>
        public static StudioSerializer_v1_1.DoctorAnalysis SanityCheck(string path)
        {
            var version = HeaderSerializer.ReadRecordingFileVersion(path);
            switch (version)
            {
                case StudioSerializer_v1_1.recordingVersion:
                    return StudioSerializer_v1_1.SanityCheck_v1_1(path);
                case StudioSerializer_v1_2.recordingVersion:
                    return StudioSerializer_v1_2.SanityCheck_v1_2(path);
            }
            return new StudioSerializer_v1_1.DoctorAnalysis()
            {
                status = 2,
                description = "I can only understand version " + StudioSerializer_v1_1.recordingVersion + " recordings."
            };
        }

        public static RecInfo ReadRecording(string path)
        {
            var version = HeaderSerializer.ReadRecordingFileVersion(path);
            // A non-positive version or a mismatched recording signature returns null instead of a
            // recording.
            if (version > 0 && StudioSerializer_v1_1.FileSameMagic(path, StudioSerializer_v1_0.rec_magic_number))
            {
                switch (version)
                {
                    // Versions 16 to 20 use static readers and versions 4 to 9 create a reader
                    // instance. The remaining named versions go to the legacy readers, and any
                    // other positive version goes to ReadRecV0_1.
                    case 20:
                        return RecordingSerializer14.Read(path);
                    case 19:
                        return RecordingSerializer13.Read(path);
                    case 18:
                        return RecordingSerializer12.Read(path);
                    case 17:
                        return RecordingSerializer11.Read(path);
                    case 16:
                        return RecordingSerializer10.Read(path);
                    case 9:
                        return new RecordingSerializer9().Read(path);
                    case 8:
                        return new RecordingSerializer8().Read(path);
                    case 7:
                        return new RecordingSerializer7().Read(path);
                    case 6:
                        return new RecordingSerializer6().Read(path);
                    case 5:
                        return new RecordingSerializer5().Read(path);
                    case 4:
                        return new RecordingSerializer4().Read(path);
                   
                    case StudioSerializer_v1_2.recordingVersion:
                        return StudioSerializer_v1_2.ReadRecording_v1_2(path);
                    case StudioSerializer_v1_1.recordingVersion:
                        return StudioSerializer_v1_1.ReadRecording_v1_1(path);
                    case StudioSerializer_v1_0.recordingVersion:
                        return StudioSerializer_v1_0.ReadRecording_v1_0(path);
                    default:
                        return StudioSerializer_v1_0.ReadRecV0_1(path);
                }

            }
            return null;
        }

        /// <summary>
        /// Hides the inherited SameMagic and delegates to HeaderSerializer; BodyModelSerializer5
        /// checks its signature through this method.
        /// </summary>
        public new static bool SameMagic(byte[] magic1, byte[] magic2)
        {
            return HeaderSerializer.SameMagic(magic1, magic2);
        }
    }
}
