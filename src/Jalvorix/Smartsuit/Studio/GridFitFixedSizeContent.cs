/*
 * Keeps a GridLayoutGroup's cell size and spacing equal to this component's public values by
 * writing them every frame, so runtime changes show in the grid.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class GridFitFixedSizeContent : MonoBehaviour
    {
        public int columns = 4;
        public int rows = 2;
        public RectTransform gridSizeReference;
        GridLayoutGroup grid;

        public Vector2 cellSize = new Vector2(200,200);
        public Vector2 cellSpacing = new Vector2(22, 22);
        float aspect = 1;

        public bool keepAspect;

        void Start()
        {
            grid = this.GetComponentPerformance<GridLayoutGroup>();
            // Height-to-width ratio of the spacing, e.g. 1 for the default 22 by 22.
            aspect = cellSpacing.y / cellSpacing.x;
        }
        float _cellwidth;
        // Update is called once per frame
        void Update()
        {
            grid.cellSize = cellSize;
            grid.spacing = cellSpacing;
        }

        public float GetCellWidth()
        {
            return _cellwidth;
        }
    }
}
