/*
 * In LateUpdate, sets the camera viewport either to the full screen or to a rect placed from the
 * recorder panel's position and a fixed 60-pixel bottom margin. If the first child has a Camera,
 * it gets the same rect.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class CameraViewportFitter : MonoBehaviour
{

    Camera mycamera;
    Camera extracam;

    [SerializeField]
    BoolReference _fullscreen;

    void Start()
    {
        mycamera = this.GetComponentPerformance<Camera>();
        if (transform.childCount > 0)
        {
            extracam = transform.GetChild(0).GetComponentPerformance<Camera>();
        }
    }

    /// <summary>
    /// Pixel height added to the panel's y position to find the top offset.
    /// </summary>
    int RecorderPanelHeight = 76;

    void LateUpdate()
    {

        if (_fullscreen)
        {
            mycamera.rect = new Rect(0, 0, 1, 1);
            return;
        }
        float bottomOffset = 60;
        float topOffset = 0;

        topOffset = RecorderPanel.I.transform.position.y + RecorderPanelHeight;

        if (topOffset < 0)
        {
            topOffset = 0;
        }

        // Fraction of screen height left over, kept at 0.1 or more. For example, with a screen
        // 1080 high and the panel at y 124, topOffset is 200 and the result is (1080-60-200)/1080
        // ≈ 0.76.
        float normalizedHeight = (Screen.height - bottomOffset - topOffset) / Screen.height;

        if (normalizedHeight < 0.1f)
        {
            normalizedHeight = 0.1f;
        }

        Rect rect = new Rect(0, 1 - normalizedHeight - bottomOffset / Screen.height, 1, normalizedHeight);

        // The rect that is applied keeps this y origin, here 1-0.76-60/1080 ≈ 0.19, but has a
        // height of 1.
        rect = new Rect(0, 1 - normalizedHeight - bottomOffset / Screen.height, 1, 1);

        mycamera.rect = rect;

        if (extracam)
        {
            extracam.rect = rect;
        }
    }

    public Rect getRect()
    {
        return mycamera.rect;
    }
}
