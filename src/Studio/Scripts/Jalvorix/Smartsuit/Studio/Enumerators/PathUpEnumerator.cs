/*
 * Yields a directory's full path and then each parent's full path, up to the root.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Enumerators
{
    public class PathUpEnumerator : IEnumerable<string>
    {
        private readonly string path;
        public PathUpEnumerator(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// For an existing file the walk starts at its folder, so C:\a\b\f.txt yields C:\a\b, C:\a
        /// and C:\; a path that exists as neither yields nothing. Existence is checked when
        /// enumeration starts, not in the constructor.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            DirectoryInfo dirInfo;
            if (File.Exists(path))
            {
                var file = new FileInfo(path);
                dirInfo = file.Directory;           
            }
            else if (Directory.Exists(path))
            {
                dirInfo = new DirectoryInfo(path);             
            }
            else
            {
                yield break;
            }

            while (dirInfo != null)
            {
                yield return dirInfo.FullName;
                dirInfo = dirInfo.Parent;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
