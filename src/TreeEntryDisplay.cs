using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the entry it was given but does nothing else with it.
/// </summary>
public class TreeEntryDisplay : MonoBehaviour
{
    ITreeEntry entry;

    public void Init(ITreeEntry entry)
    {
        this.entry = entry;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        
    }
}
