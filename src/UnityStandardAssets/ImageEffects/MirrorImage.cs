/*
 * Image effect that copies each rendered camera image to its destination through material; Start
 * loads the hidden MirrorImage shader by name when none is set.
 */
using UnityEngine;


namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu ("Image Effects/MirrorImage")]
    public class MirrorImage : ImageEffectBase {
	
		
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit (source, destination, material);
	}

    void Start () {
		base.Start();
		if (shader == null)
			shader = Shader.Find ("Hidden/MirrorImage Effect");
    }
    }
}
