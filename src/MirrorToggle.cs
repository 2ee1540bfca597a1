/*
 * Turns a mirror image effect on this camera, and every MirrorImage beneath it, on and off. The
 * first instance to start becomes a static singleton that owns a shared BoolVariable, and the
 * static mirrored property reads and writes that variable through the singleton.
 */
using UnityEngine;
using Jalvorix;

public class mirrorToggle : MonoBehaviour
{
	UnityStandardAssets.ImageEffects.MirrorImage[] mirrors;
	UnityStandardAssets.ImageEffects.MirrorImage image;

    public static mirrorToggle Instance;

    public BoolVariable mirrorVar;
    public static bool mirrored {
        // This returns false when no instance has registered yet, and the setter does nothing in
        // that case.
        get { return Instance?.mirrorVar.Value ?? false; }
        set { 
            if(Instance)
                Instance.mirrorVar.Value = value;
            }
    }

	void Start()
    {
        // A second instance disables itself before it registers or looks up components, so only
        // the first one reacts to the key.
        if (mirrorToggle.Instance != null)
        {
            Debug.Log("Mirrorception!");
            this.enabled = false;
            return;
        }
        mirrorToggle.Instance = this; 

        image = GetComponent<UnityStandardAssets.ImageEffects.MirrorImage>();
		mirrors = GetComponentsInChildren<UnityStandardAssets.ImageEffects.MirrorImage>(true);
		
		// If the camera has no effect, one is added, given the hidden shader and left disabled
		// until the first toggle.
		if(image==null)
        {
			image = gameObject.AddComponent<UnityStandardAssets.ImageEffects.MirrorImage>();
			image.shader = Shader.Find("Hidden/MirrorImage Effect");
			image.enabled = false;
        }
	}

    public KeyCode toggleKey = KeyCode.M;
	void Update()
    {
		// The toggle key is read only while KeyState.KeyEdit is false.
		if (KeyState.KeyEdit == false && Input.GetKeyDown(toggleKey))
		{
			toggle();
		}
	}

	void SetMirrors(bool set)
    {
		foreach(var m in mirrors)
        {
			m.enabled = set;
        }
    }
	public void toggle()
    {
		// The shared value is flipped first, and then the camera effect and all child mirrors are
		// set from the new value so they stay in step.
		mirrored = !mirrored;
		
		image.enabled = mirrored;
		SetMirrors(mirrored);
	}

	public void set(bool enable)
	{
		mirrored = enable;

		image.enabled = enable;
		SetMirrors(enable);
	}
}
