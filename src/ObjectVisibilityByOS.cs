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
    /// Sets the rule's object active for WINDOWS and inactive for MAC; any other OS value leaves it
    /// unchanged.
    /// </summary>
    void ApplyRule(OsVisibility osVisibility)
    {
        switch (osVisibility.os){
            case OS.WINDOWS:
                osVisibility.gameObject.SetActive(true);
                break;
            case OS.MAC:
                osVisibility.gameObject.SetActive(false);
                break;
        }
    }
}
