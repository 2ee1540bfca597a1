/*
 * Directory listing entry holding a path and a file flag. AsValue returns the full path.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using IValuable = Jalvorix.Smartsuit.IValuable;

public class DirectoryEntry : IValuable
{
    public string fullpath;
    public bool isFile;



    public string AsValue()
    {
        return fullpath;
    }
}
