/*
 * Each late update, when playing or when runInEditor is set, moves this object to the screen
 * middle shifted by half its width and height plus offset.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CenterPosition : MonoBehaviour {
    public float height;
    public float width;
    public Vector2 offset = Vector2.zero;
    public bool runInEditor = false;
    public bool autoUpdateHeightFromSelfTransform = false;

    void LateUpdate() {
        if(runInEditor || Application.isPlaying) {
            if(autoUpdateHeightFromSelfTransform) {
                height = (transform as RectTransform).sizeDelta.y;
            }
            // With a 1920-pixel-wide screen, width 200 and offset.x 0, x becomes (1920 + 200) / 2
            // = 1060.
            transform.position = new Vector3(
                offset.x + (Screen.width + width) / 2,
                offset.y + (Screen.height + height) / 2,
                0);
        }
    }
}
