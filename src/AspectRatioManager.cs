/*
 * Keeps a UI element at a texture's aspect ratio: SetAspectRatioValue stores the texture's
 * width/height, and every frame Update picks the fitter mode by comparing that ratio with the
 * rect's own.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioManager : MonoBehaviour
{
    [SerializeField] private AspectRatioFitter aspectRatioFitter;
    [SerializeField] private RectTransform rect;
    public void SetAspectRatioValue(Texture t){
        // A null texture leaves the previous ratio in place.
        if(t != null) aspectRatioFitter.aspectRatio = (float)t.width/(float)t.height;
        
    }

    // Update is called once per frame
    void Update()
    {
        // Example: a rect of 800x600 (1.33) showing a 16:9 texture (1.78) is narrower than the
        // texture, so the fitter envelopes the parent.
        if(rect.rect.width/rect.rect.height < aspectRatioFitter.aspectRatio){
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
        }else{
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        }
        
    }
}
