using System.IO;

/// <summary>
/// Directory listing service, so tests can hand in a fixed listing.
/// </summary>
public interface IStudioDirectory
{
    DirectoryInfo[] GetDirectories(string path);
    FileInfo[] GetFiles(string path);
}
