using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI 
{
    /// <summary>
    /// Only acts in a debug build during the first second after a scene load; in any other case the
    /// component removes itself in Awake.
    /// </summary>
    [RequireComponent(typeof(MotionLibraryFloatingPanel))]
    public class MotionLibraryPanel_AutoStart_DevEnv : MonoBehaviour
    {
        [SerializeField]
        MotionLibraryFloatingPanel floatingPanel;

        // We put the following on here because we don't want to change the existing prefab. 
        // We can't just add a RectTransform field because it would conflict with cached child object's `transform` field which is also named the same.
        RectTransform selfTransform; 

        void Awake()
        {
            if (!Debug.isDebugBuild || Time.timeSinceLevelLoad > 1 || floatingPanel == null) {
                Destroy(this);

                return;
            }

            // The default is forced to on, so the panel opens without user action.
            floatingPanel.DefaultOn = new BoolReference { Value = true };

            selfTransform = transform as RectTransform;
            // Zero offsets stretch the panel to fill its parent's anchors.
            selfTransform.offsetMin = Vector2.zero;
            selfTransform.offsetMax = Vector2.zero;
            
            Debug.LogError("Auto Enabling MotionLibrary Panel for Testing purposes", transform);
        }
    }
}
