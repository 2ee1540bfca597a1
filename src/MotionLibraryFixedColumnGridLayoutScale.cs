/*
 * Resizes the cells of a grid that has a fixed column count so that the columns fill the width of
 * gridRect. Update recomputes only when that width has moved by 0.1 or more since the last pass,
 * and only after Start has fetched the GridLayoutGroup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class MotionLibraryFixedColumnGridLayoutScale : MonoBehaviour
{
    [SerializeField] private RectTransform gridRect;
    private GridLayoutGroup groupLayout;
    private float gridWidth;
    private float targetCellSize;
    
    // Start is called before the first frame update
    void Start()
    {
        groupLayout = GetComponent<GridLayoutGroup>();
    }

    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
    
    // Update is called once per frame
    public void Update()
    {
        // The cached width starts at 0, so the first frame with a nonzero width triggers a resize.
        if(Math.Abs(gridRect.rect.width - gridWidth) < 0.1 || groupLayout == null)
            return;
        
        gridWidth = gridRect.rect.width;
        UpdateCellSize();
    }

    void UpdateCellSize()
    {
        // The extra 1 unit is subtracted so that rounding cannot push the last column past the
        // edge.
        float widthWithoutPaddings =
            gridWidth - groupLayout.padding.left - groupLayout.padding.right - 1;

        int columnCount = groupLayout.constraintCount;
        
        // Ensure that the columns do not exceed the area
        if (columnCount * (targetCellSize + groupLayout.spacing.x) - groupLayout.spacing.x > widthWithoutPaddings)
        {
            columnCount -= 1;
        }

        // With a width of 401 and no padding, 400 is usable; 4 columns with spacing 10 then give
        // (400 - 30) / 4 = 92.5.
        float totalSize = (widthWithoutPaddings - (columnCount - 1) * groupLayout.spacing.x) / columnCount;
        groupLayout.cellSize = new Vector2(totalSize, totalSize);
    }
}
