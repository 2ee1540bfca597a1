/*
 * Recursively yields every file whose extension is exactly ".srec" under a root folder,
 * depth-first. A folder's own files come first, in natural order of their full paths, followed by
 * each subfolder in natural order. Enumeration is lazy, and the extension test is case-sensitive.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProjectRecordingsEnumerator : System.Collections.Generic.IEnumerable<System.IO.FileInfo>
    {
        private string root;

        public ProjectRecordingsEnumerator(string path)
        {
            root = path;
        }

        public IEnumerator<FileInfo> GetEnumerator()
        {
            foreach (var value in ChildEnum(new DirectoryInfo(root)))
            {
                yield return value;
            }
        }

        IEnumerable<FileInfo> ChildEnum(DirectoryInfo info)
        {
            // GetFiles and GetDirectories read the disk only when the walk reaches that folder, so
            // their errors surface during enumeration rather than at construction.
            foreach (var fileinfo in new FileSystemEnumerator<FileInfo>(info.GetFiles()))
            {
                if (fileinfo.Extension == ".srec")
                    yield return fileinfo;
            }

            foreach (var dir in new FileSystemEnumerator<DirectoryInfo>(info.GetDirectories()))
            {
                foreach (var file in ChildEnum(dir))
                {
                    yield return file;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
