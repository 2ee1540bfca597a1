/*
 * Static path and file helpers that join segments with the platform separator, prefix Unity's data
 * folders, split out parent folders and names, and generate unique names by counting up a '-N'
 * suffix. Deletion sends paths to the recycle bin through WindowsExtensions, opening goes through
 * the shell, and SteamPath reads the registry. The unique-name methods share one scheme and differ
 * only in what they compare against: a supplied list, the directories under a path, or the files
 * under it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Jalvorix
{
    public class CrossPlatform
    {
        /// <summary>
        /// This is a backslash on Windows and a forward slash elsewhere, and every split and join
        /// here uses it.
        /// </summary>
        public static readonly char pathSeperator = System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Each read recomputes the path and returns the Unity folder with '/' converted.
        /// </summary>
        public static string PersistentDataPath => PathPersistentData();
        public static string TempPath => PathTemp();
        public static string StreamingPath => PathStreaming();
        public static string DataPath => PathData();

        /// <summary>
        /// Folders and files take the same route, and the bool reports the result.
        /// </summary>
        public static bool DeleteFolder(string path)
        {
            return WindowsExtensions.SendPathToRecycleBin(path);
        }
        public static bool DeleteFile(string path)
        {
            return WindowsExtensions.SendPathToRecycleBin(path);
        }
        public static void OpenInExplorer(string path)
        {
            // UseShellExecute hands the path to the OS default handler, so a folder opens in the
            // file browser.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// A trailing '-N' is split off and counting resumes from N: for 'Take-3' with 'Take-3' and
        /// 'Take-4' taken, 'Take-5' is returned. 'Take-03' tries 'Take-3' first, and 'Take' is kept
        /// if free, else 'Take-1'. A non-numeric tail stays part of the name. Comparison is exact
        /// and case-sensitive, and names is enumerated again for each candidate.
        /// </summary>
        public static string MakeUniqueName(string newname, IEnumerable<INameable> names)
        {
            var newnamefound = false;
            var postfix = 0;

            var checkName = newname;
            string rightPart;

            if (newname.Contains("-"))
            {
                var lastIndex = newname.LastIndexOf("-");
                var leftside = newname.Substring(0, lastIndex);
                var rightside = newname.Substring(lastIndex + 1);

                var parsed = 0;
                if (int.TryParse(rightside, out parsed))
                {
                    checkName = leftside;
                    postfix = parsed;
                    rightPart = checkName + "-" + postfix;
                }
                else
                {
                    rightPart = checkName;
                }
            }
            else
            {
                rightPart = checkName;
            }

            while (!newnamefound)
            {
                var found = true;
                foreach (var name in names)
                    if (name.Name == rightPart)
                        found = false;

                if (found)
                    return rightPart;

                // The loop only ends through the return above.
                postfix++;
                rightPart = checkName + "-" + postfix;
            }

            return null;
        }

        /// <summary>
        /// Same scheme, but candidates are compared with the directory names under the joined path,
        /// which are queried again for each candidate.
        /// </summary>
        public static string MakeUniqueName(string newname, params string[] path)
        {
            var fullPath = Path(path);
            var newnamefound = false;
            var postfix = 0;

            var checkName = newname;
            string rightPart;

            if (newname.Contains("-"))
            {
                var lastIndex = newname.LastIndexOf("-");
                var leftside = newname.Substring(0, lastIndex);
                var rightside = newname.Substring(lastIndex + 1);

                var parsed = 0;
                if (int.TryParse(rightside, out parsed))
                {
                    checkName = leftside;
                    postfix = parsed;
                    rightPart = checkName + "-" + postfix;
                }
                else
                {
                    rightPart = checkName;
                }
            }
            else
            {
                rightPart = checkName;
            }
            while (!newnamefound)
            {
                var found = true;
                foreach (var name in IOWarehouse.Get<IStudioDirectory>().GetDirectories(fullPath))
                    if (name.Name == rightPart)
                        found = false;

                if (found)
                    return rightPart;

                postfix++;
                rightPart = checkName + "-" + postfix;
            }

            return null;
        }

        /// <summary>
        /// Dots are stripped from extension, so 'txt' and '.txt' both give 'clip.txt', then
        /// 'clip-1.txt'. The filename should come without its extension, and a '-N' tail is parsed
        /// as above.
        /// </summary>
        public static string MakeUniqueFileName(string filename, string extension, params string[] path)
        {
            var fullPath = Path(path);
            var newnamefound = false;
            var postfix = 0;

            var checkName = filename;
            string rightPart;

            if (filename.Contains("-"))
            {
                var lastIndex = filename.LastIndexOf("-");
                var leftside = filename.Substring(0, lastIndex);
                var rightside = filename.Substring(lastIndex + 1);

                var parsed = 0;
                if (int.TryParse(rightside, out parsed))
                {
                    checkName = leftside;
                    postfix = parsed;
                    rightPart = checkName + "-" + postfix + "." + extension.Replace(".", "");
                }
                else
                {
                    rightPart = checkName + "." + extension.Replace(".", "");
                }
            }
            else
            {
                rightPart = checkName + "." + extension.Replace(".", "");
            }
            while (!newnamefound)
            {
                var found = true;
                foreach (var name in IOWarehouse.Get<IStudioDirectory>().GetFiles(fullPath))
                    if (name.Name == rightPart)
                        found = false;

                if (found)
                    return rightPart;

                postfix++;
                rightPart = checkName + "-" + postfix + "." + extension.Replace(".", "");
            }

            return null;
        }


        /// <summary>
        /// Only cuts basepath.Length characters off the front without checking the prefix, so
        /// 'C:\a\b' with base 'C:\a' gives '\b'. A base longer than fullpath throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string RelativePath(string fullpath, string basepath)
        {
            return fullpath.Substring(basepath.Length);
        }

        public static void OpenInExplorer(string path, string selectedFile)
        {
            throw new NotImplementedException("Please use OpenInExplorer(string path) instead.");
        }
        /// <summary>
        /// Joins without normalizing. ('a', 'b') gives 'a\b' on Windows, no arguments give an empty
        /// string, and a segment ending in a separator doubles it.
        /// </summary>
        public static string Path(params string[] path)
        {
            var mySb = new StringBuilder();
            foreach (var p in path) mySb.Append(p).Append(pathSeperator);
            if (mySb.Length > 0)
                mySb.Length--;
            return mySb.ToString();
        }
        public static string[] SplitPath(string fullpath)
        {
            return fullpath.Split(pathSeperator);
        }

        public static string PathPersistentData(params string[] path)
        {
            var myWithData = new string[path.Length + 1];
            myWithData[0] = Application.persistentDataPath.Replace('/', pathSeperator);
            // Copies the caller's segments after the root, keeping their order.
            Array.Copy(path, 0, myWithData, 1, path.Length);

            return Path(myWithData);
        }
        public static string PathData(params string[] path)
        {
            var myWithData = new string[path.Length + 1];
            myWithData[0] = Application.dataPath.Replace('/', pathSeperator);
            Array.Copy(path, 0, myWithData, 1, path.Length);

            return Path(myWithData);
        }
        public static string PathTemp(params string[] path)
        {
            var myWithData = new string[path.Length + 1];
            myWithData[0] = Application.temporaryCachePath.Replace('/', pathSeperator);
            Array.Copy(path, 0, myWithData, 1, path.Length);

            return Path(myWithData);
        }
        public static string PathStreaming(params string[] path)
        {
            var myWithData = new string[path.Length + 1];
            myWithData[0] = Application.streamingAssetsPath.Replace('/', pathSeperator);
            Array.Copy(path, 0, myWithData, 1, path.Length);

            return Path(myWithData);
        }

        public static string ParentFolder(string path)
        {
            // Splits only on the platform separator, so paths using '/' need ParentFolderWithFix.
            var parts = path.Split(pathSeperator);
            var sb = new StringBuilder();
            // Drops the last segment with '\' as separator: 'a\b\c' gives 'a\b', 'a' gives an
            // empty string, and 'a\b\' gives 'a\b' because the empty last segment is what is
            // removed.
            for (var i = 0; i < parts.Length - 1; i++) sb.Append(parts[i]).Append(pathSeperator);
            if (sb.Length > 0)
                sb.Length--;

            return sb.ToString();
        }
        public static string ParentFolderWithFix(string path)
        {
            path = path.Replace('/', pathSeperator);
            return ParentFolder(path);
        }
        public static string NormalizePathSeprator(string path)
        {
            return path.Replace('/', pathSeperator);
        }
        public static string Filename(string obj)
        {
            var objwithfix = NormalizePathSeprator(obj);
            // Takes the last segment after normalizing, so a trailing separator yields an empty
            // string.
            return NormalizePathSeprator(objwithfix).Split(pathSeperator)[objwithfix.Split(pathSeperator).Length - 1];
        }
        public static string Purename(string path)
        {
            var fname = Filename(path);
            if (fname.Contains("."))
            {
                // Cuts at the last dot, so 'clip.tar.gz' gives 'clip.tar' and '.hidden' gives an
                // empty string.
                var split = fname.LastIndexOf('.');
                return fname.Substring(0, split);
            }
            else
                return fname;
        }

        public static string SteamPath()
        {
            // OpenSubKey returns null when the key is missing, and ?. carries that null to the
            // fallback below, as it does for a non-string value.
            var reg = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam");
            var steamobj = reg?.GetValue("SteamPath");
            if (steamobj == null || steamobj.GetType() != typeof(string))
            {
                Debug.LogWarning("Failed to read steam path from registry");
                // Return some straight up guesswork
                return @"C:\Program Files (x86)\Steam";
            }
            return (string)steamobj;
        }
    }
}
