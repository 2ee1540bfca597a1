/*
 * On every frame, including in edit mode, gives a search grid MaxTiles columns when its width
 * exceeds HorizontalThreshold and MinTiles columns otherwise, with square cells that share the
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MotionLibrarySearchGridLayoutUpdate : MonoBehaviour
{
    [SerializeField] float HorizontalThreshold = 1200;
    [SerializeField] RectTransform RectTransform;
    [SerializeField] GridLayoutGroup GridLayoutGroup;

    [SerializeField] int MaxTiles = 4;
    [SerializeField] int MinTiles = 3;
    
    void Update()
    {
        if(RectTransform == null || GridLayoutGroup == null)
            return;
        float width = RectTransform.rect.width;
        int numTiles = width > HorizontalThreshold ? MaxTiles : MinTiles;
        float tileSize = GetTileSize(numTiles);
        // The cell size is capped at 600 only in the wide layout.
        if(width > HorizontalThreshold)
            tileSize = Mathf.Min(tileSize, 600);
        
        GridLayoutGroup.constraintCount = numTiles;
        GridLayoutGroup.cellSize = new Vector2(tileSize, tileSize);
    }

    float GetTileSize(int numTiles)
    {
        // Spacing is counted on both outer edges as well, so a width of 1000 with 3 tiles and
        // spacing 10 gives (1000 - 40) / 3 = 320.
        return (RectTransform.rect.width - (numTiles + 1) * GridLayoutGroup.spacing.x) / numTiles;
    }
}
