/*
 * Turns a publisher label white while it is hovered and back to its normal color otherwise.
 * Enabling or disabling also resets the label, so a tile hidden mid-hover does not reappear
 * highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MotionLibraryPublisherGridViewManager : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI Text;

    private Color normalTextColor => Jalvorix.Colors.Parse("#808080");

    public void SetHovering(bool isHovering)
    {
        if (isHovering)
        {
            Text.color = Color.white;
        }
        else
        {
            Text.color = normalTextColor;
        }
    }

    void OnDisable()
    {
        Text.color = normalTextColor;
    }

    void OnEnable()
    {
        Text.color = normalTextColor;
    }
}
