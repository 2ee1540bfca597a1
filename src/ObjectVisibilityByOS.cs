using UnityEngine;

public class ObjectVisibilityByOS : MonoBehaviour
{
    public OsVisibility[] rules;

    // Start is called before the first frame update
    void Start()
    {
        foreach (var rule in rules)
        {
            ApplyRule(rule);
        }
    }

    /// <summary>
    /// Sets the rule's object active when the program runs on the rule's WINDOWS or MAC, else
    /// inactive; any other OS value leaves it unchanged.
    /// </summary>
    void ApplyRule(OsVisibility osVisibility)
    {
        switch (osVisibility.os){
            case OS.WINDOWS:
                osVisibility.gameObject.SetActive(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor);
                break;
            case OS.MAC:
                osVisibility.gameObject.SetActive(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor);
                break;
        }
    }
}
