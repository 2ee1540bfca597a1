/*
 * Drives one category tile by loading a normal and a highlighted icon for a category name, then
 * swapping the icon and text color as the hover state changes. SetTexture must run before
 * SetHovering, because hovering reads the textures that SetTexture cached.
 */
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CategoryViewManager : MonoBehaviour
{
    [SerializeField] CategoryIconProvider IconProvider;
    [SerializeField] RawImage Icon;
    [SerializeField] RectTransform IconRect;
    [SerializeField] TextMeshProUGUI Text;
    [SerializeField] RectTransform TextRect;
    
    [SerializeField] float TitleHeight; 
    [SerializeField] float HighlightedTitleHeight; 
    [SerializeField] float IconHeight; 

    private Color normalTextColor => Jalvorix.Colors.Parse("#808080");
    private Texture2D texture;
    private Texture2D highlightedTexture;

    public void SetTexture(string name)
    {
        texture = IconProvider.GetTexture(name);
        // The highlighted variant is looked up by a prefixed name, so a category "walk" also needs
        // "highlighted_walk" from the provider.
        highlightedTexture = IconProvider.GetTexture("highlighted_" + name);
        Icon.texture = texture;
    }

    public void SetHovering(bool isHovering)
    {
        if(isHovering)
        {
            Icon.texture = highlightedTexture;
            Text.color = Color.white;
            
        }
        else
        {
            Icon.texture = texture;
            Text.color = normalTextColor;
        }
    }
}
