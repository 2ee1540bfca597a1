/*
 * Each frame sets this RectTransform's width to the cell width last computed by the referenced
 * GridFit, keeping its own height.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class GridFitSyncWidth : MonoBehaviour
{
    public GridFit gridfit;
    private RectTransform recttransform;

    private void Start()
    {
        recttransform = this.GetComponentPerformance<RectTransform>();
    }

    private void Update()
    {
        recttransform.sizeDelta = new Vector2(gridfit.GetCellWidth(), recttransform.sizeDelta.y);
    }
}
