/*
 * Opens a native file picker and copies any nonempty chosen path in as the pose model.
 */
using UnityEngine;

public class ML_modelSelector : MonoBehaviour
{
    public void SelectNewModel()
    {
        NativeFileBrowser.I.OpenFile((success, file) => {
            if (!string.IsNullOrEmpty(file)) 
            {
                PosePredictor.SetModelFile(file);
            }
        });
    }
}
