/*
 * Computes how wide a grid must be to hold as many fixed-size columns as fit in the reference
 * rect, optionally capped at the number of active children, and publishes that width through a
 * float event. Calculate runs only when something calls it.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI
{
    public class GridFixedWidthCalculator : MonoBehaviour
    {
        [SerializeField] private RectTransform _reference;
        [SerializeField] private GridLayoutGroup _grid;
        [SerializeField] private UnityEventFloat _onCalculation;
        private bool _useMaxColumns = true;

        public void Calculate()
        {
            var parentWidth = _reference.rect.width;
            var cellWidth = _grid.cellSize.x;
            var spacingX = _grid.spacing.x;
            var maxColumns = 0;
            // Adds columns until one more would overflow. Example: width 330, cell 100, spacing
            // 10: three columns take 320 and four take 430, so the count is 3. The loop stops at
            // 99.
            for (var i = 1; i < 100; i++)
            {
                maxColumns = i;
                if ((cellWidth * i) + (spacingX * (i - 1)) > parentWidth)
                {
                    maxColumns--;
                    break;
                }
            }

            // Keeps at least one column even when a single cell is wider than the reference.
            maxColumns = Mathf.Max(1, maxColumns);
            if (_useMaxColumns)
            {
                // With zero active children this gives zero columns, so the emitted width becomes
                // minus one spacing.
                maxColumns = Mathf.Min(maxColumns, ActiveGridElements());
            }

            _onCalculation.Invoke(maxColumns * cellWidth + spacingX * (maxColumns - 1));
        }

        private int ActiveGridElements()
        {
            var elements = 0;
            for (var i = 0; i < _grid.transform.childCount; i++)
            {
                if (_grid.transform.GetChild(i).gameObject.activeSelf)
                {
                    elements++;
                }
            }

            return elements;
        }
    }
}
