/*
 * Writes prefix, version and postfix into the attached Text once at Start, so later changes to
 * prefix or postfix are not shown.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DisplayStudioVersion : MonoBehaviour
{

    public string format
    {
        get { return prefix + SmartsuitStudioVersion.Version + postfix; }
    }

    public string prefix = ""; 
    public string postfix = ""; 

    void Start()
    {
        this.GetComponentPerformance<Text>().text = format;
    }
}
