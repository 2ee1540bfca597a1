/*
 * Picks a square cell size for a category grid on every frame, in edit mode too. A width above
 * HorizontalThreshold gives 8 columns and any other width gives 4, and the width minus a fixed
 * margin is split evenly among them.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MotionLibraryCategoriesGridManager : MonoBehaviour
{
    [SerializeField] float HorizontalThreshold;
    [SerializeField] RectTransform RectTransform;
    [SerializeField] GridLayoutGroup GridLayoutGroup;
    void Update()
    {
        float width = RectTransform.rect.width;
        
        if(width > HorizontalThreshold)
        {
            GridLayoutGroup.constraintCount = 8;
            GridLayoutGroup.cellSize = new Vector2();
            float size = Mathf.Min(
                (width - 165) / GridLayoutGroup.constraintCount
            );
            GridLayoutGroup.cellSize = new Vector2(size, size);
        }
        else
        {
            GridLayoutGroup.constraintCount = 4;
            
            // For example, a width of 505 gives (505 - 105) / 4 = 100 units per cell.
            float size = (width - 105) / GridLayoutGroup.constraintCount;
            GridLayoutGroup.cellSize = new Vector2(size, size);
        }
    }
}
