/*
 * Provides a process-wide registry of IO services, keyed through a generic type parameter, with
 * two directory implementations. IOWarehouseSetup clears the registry on Awake and registers
 * FileSystemDirectory as the IStudioDirectory implementation. Callers then fetch it with
 * IOWarehouse.Get.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Jalvorix.Smartsuit;

/// <summary>
/// Ignores the path and returns whatever arrays were assigned, empty by default.
/// </summary>
public class DummyDirectory : IStudioDirectory
{
    public System.IO.DirectoryInfo[] GetDirectories(string path)
    {
        return directories;
    }

    public System.IO.FileInfo[] GetFiles(string path)
    {
        return files;
    }

    public System.IO.DirectoryInfo[] directories = new System.IO.DirectoryInfo[0];
    public System.IO.FileInfo[] files = new System.IO.FileInfo[0];
}

/// <summary>
/// Reads the directory from disk on every call.
/// </summary>
public class FileSystemDirectory : IStudioDirectory
{
    public System.IO.FileInfo[] GetFiles(string path)
    {
        var info = new System.IO.DirectoryInfo(path);
        return info.GetFiles();
    }

    public System.IO.DirectoryInfo[] GetDirectories(string path)
    {
        var info = new System.IO.DirectoryInfo(path);
        return info.GetDirectories();
    }
}


/// <summary>
/// <br>// use as : </br>
/// <br>var directory = IOWarehouse.Get<IStudioDirectory>();</br>
/// <br>directory.GetFiles(path);</br>
/// <br>// Sets IStudioDirectory implementation</br>
/// <br>IOWarehouse.Set<IStudioDirectory>(new FileSystemDirectory());</br>
/// </summary>
public class IOWarehouse
{
    static IOWarehouse _i;
    /// <summary>
    /// Created lazily on first use; every static member goes through this single instance.
    /// </summary>
    static IOWarehouse I
    {
        get
        {
            if (_i == null)
            {
                _i = new IOWarehouse();
            }
            return _i;
        }
    }

    WarehouseDictionary<object> dict = new WarehouseDictionary<object>();

    IOWarehouse()
    {
        
    }

    /// <summary>
    /// Get and Set pass the type parameter through to the shared WarehouseDictionary.
    /// </summary>
    public static H Get<H>()
    {
        return I.dict.Get<H>();
    }

    public static void Set<H>(H obj)
    {
        I.dict.Set(obj);
    }

    public static void Clear()
    {
        I.dict.Clear();
    }
}

public class IOWarehouseSetup: MonoBehaviour
{
    private void Awake()
    {
        // Clearing first drops any services registered earlier before the file system
        // implementation is set.
        IOWarehouse.Clear();
        IOWarehouse.Set<IStudioDirectory>(new FileSystemDirectory());
    }
}
