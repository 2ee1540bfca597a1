using UnityEngine;

// Use Image Effects to apply post apply filter to an image or the view
// Attach to a camera 
// Have material kernel with shader based greyscale in it 

[ExecuteInEditMode]
public class PostProcessExample : MonoBehaviour
{
    public Material PostProcessMat;
    void Awake()
    {
        // With no material, disabling stops OnRenderImage from running.
        if (PostProcessMat == null)
        {
            enabled = false;
			return;
        }
        PostProcessMat.mainTexture = PostProcessMat.mainTexture;
    }

    /// <summary>
    /// Runs after this camera renders; the material's shader turns src into dest.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
        Graphics.Blit(src, dest, PostProcessMat);
    }
}
