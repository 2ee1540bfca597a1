/*
 * Checks whether the file named by a path from a parent IHaveFilePath component exists and raises
 * _fileExists or _fileNotExists; this runs once at Start and again whenever Evaluate is called.
 */
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

public class FileIOBehaviour : MonoBehaviour
{
    /// <summary>
    /// Looked up again on every access, so each use in Evaluate searches the parents anew.
    /// </summary>
    private IHaveFilePath Provider => gameObject.GetComponentInParentPerformance<IHaveFilePath>();

    [SerializeField]
    private string _format = "{0}";

    [SerializeField]
    private UnityEvent _fileExists;

    [SerializeField]
    private UnityEvent _fileNotExists;

    //--------------------------------------------------------------------------------------------------------------

    private void Start()
    {
        Evaluate();
    }

    public void Evaluate()
    {
        if (Provider == null)
        {
            return;
        }

        // With no provider or an empty path, neither event fires.
        if (string.IsNullOrEmpty(Provider.IoPath))
        {
            return;
        }

        // _format wraps the path: with "{0}.txt" and IoPath "a/b", the file checked is "a/b.txt".
        if (File.Exists(string.Format(_format, Provider.IoPath)))
        {
            _fileExists.Invoke();
        }
        else
        {
            _fileNotExists.Invoke();
        }
    }
}
