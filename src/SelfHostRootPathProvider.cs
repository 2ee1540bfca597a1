using UnityEngine;
using System.IO;

/// <summary>
/// Gives Nancy a fixed root path instead of deriving one from the running assembly, which does not
/// fit a Unity build.
/// </summary>
public class SelfHostRootPathProvider : Nancy.IRootPathProvider
{
    private string rootPath;

    public SelfHostRootPathProvider(string rootPath)
    {
        // Statically configure the Path provider with a custom path information.
        // The serving application knows, how to handle this static info.
        this.rootPath = rootPath;
    }

    public string GetRootPath()
    {
        // Simply provide the desired path for the rootPath
        return this.rootPath;
    }
}
