/*
 * Registers each canvas under its referenceName in a static map so other code can fetch it with
 * Get. MakePixelPerfect turns pixelPerfect on and starts a 100-frame countdown, and Update
 * switches it off when the count reaches zero.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Canvas))]
public class CanvasPixelPerfect : MonoBehaviour
{
    static Dictionary<string, CanvasPixelPerfect> references = new Dictionary<string, CanvasPixelPerfect>();

    Canvas canvas;

    public string referenceName;

    public static CanvasPixelPerfect Get(string referenceName)
    {
        if (references.ContainsKey(referenceName))
        {
            return references[referenceName];
        }
        return null;
    }

    void Awake()
    {
        // Dictionary.Add throws on a duplicate key, so referenceName must be unique among live
        // instances.
        references.Add(referenceName, this);
    }

    void OnDestroy()
    {
        CanvasPixelPerfect current;
        // Only removes the entry if it still points to this instance.
        if (references.TryGetValue(referenceName, out current) && current == this)
        {
            references.Remove(referenceName);
        }
    }

    void Start()
    {
        canvas = this.GetComponentPerformance<Canvas>();
    }

    /// <summary>
    /// Because this starts at 2, pixelPerfect is set to false on the second Update even if
    /// MakePixelPerfect is never called.
    /// </summary>
    int countPP = 2;
    public void MakePixelPerfect()
    {
        canvas.pixelPerfect = true;

        Debug.Log("pixel perfecting!!");

        countPP = 100;
    }

    void Update()
    {
        if (countPP > 0)
        {
            countPP--;
            Debug.Log(countPP);
            if (countPP == 0)
            {
                canvas.pixelPerfect = false;
            }
        }
    }
}
