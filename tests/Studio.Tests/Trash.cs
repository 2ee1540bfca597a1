using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Studio.Tests
{
    // A desktop trash in a temporary XDG_DATA_HOME for the recycle bin to move deleted items into.
    // The native side reads the C environment, which Environment.SetEnvironmentVariable leaves as
    // it is on Linux, so it is set there; Dispose puts the old value back.
    sealed class Trash : IDisposable
    {
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport("libc")] static extern int unsetenv(string name);

        readonly string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly string folder = Path.Combine(Path.GetTempPath(), "studio-trash-" + Path.GetRandomFileName(), "Trash");

        public Trash() => setenv("XDG_DATA_HOME", Path.GetDirectoryName(folder), 1);

        // The original paths of the items in the trash, as their .trashinfo files give them.
        public string[] Paths() => !Directory.Exists(Path.Combine(folder, "info")) ? new string[0] :
            Directory.GetFiles(Path.Combine(folder, "info"))
                .Where(f => File.Exists(Path.Combine(folder, "files", Path.GetFileNameWithoutExtension(f))))
                .Select(f => Uri.UnescapeDataString(File.ReadAllLines(f)[1].Substring("Path=".Length)))
                .OrderBy(p => p, StringComparer.Ordinal).ToArray();

        public void Dispose()
        {
            if (old == null)
                unsetenv("XDG_DATA_HOME");
            else
                setenv("XDG_DATA_HOME", old, 1);
        }
    }
}
