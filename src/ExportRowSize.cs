/*
 * Keeps a static registry of live rows so that every row and the content panel share the widest
 * hook width.
 */
using System.Collections.Generic;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

public class ExportRowSize : MonoBehaviour
{
    static List<ExportRowSize> rowSizes = new List<ExportRowSize>();

    public RectTransform hook;

    /// <summary>
    /// The largest hook width among registered rows, or 0 when no row is registered.
    /// </summary>
    public static float Width
    {
        get
        {
            float max = 0f;
            foreach (ExportRowSize r in rowSizes)
            {
                max = Mathf.Max(max, r.hook.rect.width);
            }
            return max;
        }
    }

    internal RectTransform myTrans;

    public RectTransform scroller;

    void Start()
    {
        // Registration starts in Start and ends in OnDestroy, so a row counts toward Width only
        // while it exists after its first frame.
        rowSizes.Add(this);
        myTrans = this.GetComponentPerformance<RectTransform>();
    }

    private void OnDestroy()
    {
        rowSizes.Remove(this);
    }

    private void LateUpdate()
    {
        // A row is never narrower than the scroller's visible width.
        myTrans.sizeDelta = new Vector2(Mathf.Max(ExportRowSize.Width, scroller.rect.width), myTrans.sizeDelta.y);
    }
}
