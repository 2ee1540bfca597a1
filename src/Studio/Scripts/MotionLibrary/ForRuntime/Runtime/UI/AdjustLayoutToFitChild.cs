/*
 * Copies a child RectTransform's current size into this object's LayoutElement minimum width and
 * height every LateUpdate, so a layout group reserves room for the child. Each axis can be capped
 * by a maximum from the settings. It runs in play mode, or in the editor only when
 * executeInEditMode is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  [RequireComponent(typeof(LayoutElement))]
  [ExecuteAlways]
  public class AdjustLayoutToFitChild : MonoBehaviour {
    public RectTransform child;
    public LayoutElement layoutElement;
    public AdjustLayoutToFitChildSettings settings;
    public bool executeInEditMode = false;

    void Start() {
      if (Application.isPlaying || executeInEditMode) {
        layoutElement = this.GetComponentPerformance<LayoutElement>();
      }
    }

    void LateUpdate() {
      if (Application.isPlaying || executeInEditMode) {
        if (settings.AdjustAll || settings.adjustHorizontal) {
          layoutElement.minWidth = GetWidthValue();
        }

        if (settings.AdjustAll || settings.adjustVertical) {
          layoutElement.minHeight = GetHeightValue();
        }
      }
    }

    private float GetHeightValue() {
      if (!settings.useMaxVerticalSize) return child.rect.height;

      // Cap example: a child 300 high with maxVerticalSize 200 yields 200.
      return Mathf.Min(child.rect.height, settings.maxVerticalSize);
    }

    private float GetWidthValue() {
      if (!settings.useMaxHorizontalSize) return child.rect.width;

      return Mathf.Min(child.rect.width, settings.maxHorizontalSize);
    }

  }
}
