/*
 * Provides opt-in feature switches read from a plain text file under the streaming path
 * Studio/Settings/advanced. A setting loads on its first IsOn read: a line whose first
 * space-separated word matches its keyword, ignoring case and surrounding whitespace, turns it on,
 * and that line's remaining words become its attributes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class AdvancedStudioSettings
    {

        public static readonly Setting VisibleHiddenFilters = new Setting("ShowHiddenFilters");
        public static readonly Setting EnableCameraJoystickNavigation = new Setting("CameraJoystickNavigation");
        
        public class Setting
        {
            private bool isOn;
            private bool initialized;

            private readonly string keyword;

            static string Path => Jalvorix.CrossPlatform.PathStreaming("Studio", "Settings", "advanced");

            public bool IsOn
            {
                get
                {
                    if (!initialized)
                        Initialize();
                    return isOn;
                }
            }

            private List<string> _attributes = new List<string>();

            /// <summary>
            /// Attributes are filled only when the keyword line was found, so position counts the
            /// words after the keyword: for the line "CameraJoystickNavigation 2 fast", position 0
            /// gives "2" and position 1 gives "fast".
            /// </summary>
            public string GetAttribute(int position)
            {
                if (!IsOn) return null;
                return _attributes[position];
            }

            public Setting(string keyword)
            {
                isOn = false;
                initialized = false;

                this.keyword = keyword;
            }

           

            private void Initialize()
            {
                // Set before the file is checked, so each setting reads the file at most once,
                // even when it is missing, and later edits to the file are not seen by this
                // instance.
                initialized = true;
                if (!File.Exists(Path))
                {
                    isOn = false;
                    return;
                }

                foreach (string line in File.ReadLines(Path))
                {
                    string[] words = new string[]{line};
                    
                    // Splitting on single spaces keeps empty entries, so "Key  a" yields the
                    // attributes "" and "a".
                    if (words[0].Contains(" "))
                    {
                        //this line contains more than one word.
                        words = words[0].Split(' ');
                    }
                    
                    if (words[0].Trim().ToLowerInvariant() == keyword.Trim().ToLowerInvariant())
                    {
                        //the keyword is found.
                        isOn = true;
                        // Only the first matching line counts, and dropping its first word leaves
                        // the attributes starting at the first argument.
                        _attributes.AddRange(words);
                        _attributes.RemoveAt(0);
                        return;
                    }
                }

                isOn = false;
            }

            /// <summary>
            /// Lets a setting be tested directly in a condition, which triggers the lazy load.
            /// </summary>
            public static implicit operator bool(Setting set)
            {
                return set.IsOn;
            }
        }
    }
}
