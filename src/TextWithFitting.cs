/*
 * Fits a background image and collider around TextMeshPro text. SetText lays out the text and then
 * widens the image and collider to match, while SetColor tints the image and the triangle. SetText
 * also flags the next Update to reapply the text and colour once, and autoUpdate makes that happen
 * every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextWithFitting : MonoBehaviour
{
    public string text;
    RectTransform rectt;
    public TextMeshProUGUI tmp;
    public Image img;
    public Image tri;

    public CapsuleCollider2D col;

    public Color color;

    public bool autoUpdate;

    // Start is called before the first frame update
    void Start()
    {
    }

    public bool doItOnUpdate;

    public void SetText(string str)
    {
        text = str;
        doItOnUpdate = true;
        if (tmp)
        {
            tmp.autoSizeTextContainer = true;
            tmp.SetText(text);
            // Forces layout now, so the sizeDelta read below reflects the new text rather than the
            // old one.
            tmp.ForceMeshUpdate();
        }

        if (img && tmp)
        {
            float radius = img.rectTransform.sizeDelta.y;
            float size = tmp.rectTransform.sizeDelta.x;
            // The width becomes the text width plus the image height, and the height stays the
            // same: text 100 wide in an image 20 high gives 120 by 20.
            img.rectTransform.sizeDelta = new Vector2(size + radius, radius);

            if (col)
            {
                col.size = new Vector2(size + radius, radius);
            }
        }
    }

    public void OnEnable()
    {
        SetText(text);
    }

    public void SetColor(Color color)
    {
        this.color = color;
        if (img)
        {
            img.color = this.color;
        }

        if (tri)
        {
            tri.color = this.color;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (autoUpdate || doItOnUpdate)
        {
            SetText(text);
            SetColor(color);
            doItOnUpdate = false;
        }
    }
}
