/*
 * Resizes a GridLayoutGroup's cells each frame, in edit mode too. As many columns of at least
 * minimumCell width as fit across the reference rect are made to span its full width. Leftover
 * width is shared among the columns, and height stays minimumCell.y or follows the aspect. The
 * resulting width is stored for GetCellWidth.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridFit : MonoBehaviour
{
    
    public RectTransform gridSizeReference;

    private GridLayoutGroup grid;
    public bool keepAspect;
    public int columns = 4;
    public int rows = 2;
    public Vector2 minimumCell = new Vector2(200, 200);
    public Vector2 minimumSpacing = new Vector2(22, 22);
    private float aspect = 1;
    
    private void Start()
    {
        grid = this.GetComponentPerformance<GridLayoutGroup>();
        // Aspect is the minimum cell's height over width, set once in Start; for example, 200 by
        // 200 gives 1, so a 239-wide cell becomes 239 high when keepAspect is on.
        aspect = minimumCell.y / minimumCell.x;
    }

    private void Update()
    {
        // Spacing is read before minimumSpacing is applied below, so a changed minimumSpacing
        // shows up in the fit one frame later.
        var spacingx = grid.spacing.x;

        var gridwidth = gridSizeReference.rect.width;
        var gridheight = gridSizeReference.rect.height;

        // Width left after the most whole columns; e.g. width 500, cell 200, spacing 22 gives 522
        // % 222 = 78.
        var restwidth = (gridwidth + spacingx) % (minimumCell.x + spacingx);

        var maxcolums = Mathf.Floor((gridwidth + spacingx) / (minimumCell.x + spacingx));
        // When not even one column fits, the grid keeps its previous cell size and spacing.
        if (maxcolums < 1)
        {
            return;
        }
        // The leftover is split over the columns; in the example 200 + 78/2 = 239.
        var calculatedX = minimumCell.x + (restwidth / maxcolums);

        var calculatedY = minimumCell.y;

        if (keepAspect)
        {
            calculatedY = calculatedX * aspect;
        }

        // Cell sizes are truncated to whole units, while _cellwidth keeps the unrounded width.
        grid.cellSize = new Vector2((int) calculatedX, (int) calculatedY);
        grid.spacing = minimumSpacing;

        _cellwidth = calculatedX;

    }


    private float _cellwidth;
    
    public float GetCellWidth()
    {
        return _cellwidth;
    }
}
