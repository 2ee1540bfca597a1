/*
 * Two concrete natural-order enumerators that differ only in how an entry's path is read: plain
 * strings are used as they are, and FileSystemInfo entries supply their FullName.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;


namespace Jalvorix.Smartsuit.Studio
{
    public class FileEnumerator : NameEntryEnumerator<string>
    {
        public FileEnumerator(IEnumerable<string> list) : base(list)
        {
        }

        protected override string GetEntryPath(string param)
        {
            return param;
        }
    }

    public class FileSystemEnumerator<T> : NameEntryEnumerator<T> where T : FileSystemInfo
    {
        public FileSystemEnumerator(IEnumerable<T> list) : base(list)
        {
        }

        protected override string GetEntryPath(T param)
        {
            return param.FullName;
        }
    }
}
