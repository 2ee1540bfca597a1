using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fits as many square columns as the slider's target size allows, then stretches cells to fill the
/// width.
/// </summary>
[RequireComponent(typeof(GridLayoutGroup))]
public class MotionLibrarySearchGridLayoutScale : MonoBehaviour
{
    [SerializeField] private RectTransform gridRect;
    private GridLayoutGroup groupLayout;
    private float gridWidth;
    private float targetCellSize;
    [SerializeField] float minimumSize = 128;
    [SerializeField] float maximumSize = 256;
    
    // Start is called before the first frame update
    void Start()
    {
        groupLayout = GetComponent<GridLayoutGroup>();
        // Starts halfway, so 128 to 256 gives a target of 192.
        SetSize(0.5f);
    }

    public void SetSize(float slider01)
    {
        if(groupLayout == null)
            return; 
        // The slider maps linearly onto minimumSize to maximumSize; 0.25 gives 160.
        targetCellSize = Remap(slider01, 0, 1, minimumSize, maximumSize);
        UpdateCellSize();
    }

    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
    
    // Update is called once per frame
    public void Update()
    {
        

        // Recomputes only when the width moves by 0.1 or more; SetSize recomputes directly.
        if (Math.Abs(gridRect.rect.width - gridWidth) < 0.1 || groupLayout == null)
            return;

        gridWidth = gridRect.rect.width;
        UpdateCellSize();
    }

    void UpdateCellSize()
    {
        float widthWithoutPaddings =
            gridWidth - groupLayout.padding.left - groupLayout.padding.right - 1;

        // columnCount = maximal number of columns that fit the area without resizing the cells. 
        int columnCount = (int)(widthWithoutPaddings / targetCellSize);
        
        // Ensure that the columns do not exceed the area
        if (columnCount * (targetCellSize + groupLayout.spacing.x) - groupLayout.spacing.x > widthWithoutPaddings)
        {
            // Drops one column when spacing overflows, e.g. 760 wide, target 190, spacing 20: 4
            // columns need 820, so 3.
            columnCount -= 1;
        }

        // The column count should already be enough, but we still need to precise calculation for correct distribution. 
        groupLayout.constraintCount = columnCount;

        // Cells then grow to fill: (760-40)/3 = 240.
        float totalSize = (widthWithoutPaddings - (columnCount - 1) * groupLayout.spacing.x) / columnCount;
        groupLayout.cellSize = new Vector2(totalSize, totalSize);
    }
}
