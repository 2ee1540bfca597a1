/*
 * Fades the CanvasGroup on this object linearly over duration seconds each time it is enabled,
 * from 0 to 1 when fadeIn is set or from 1 to 0 otherwise, and puts the start alpha back on
 * disable.
 */
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(CanvasGroup))]
public class AnimateCanvasGroupAlpha : MonoBehaviour {

    public float duration = 1.0f;
    public bool fadeIn = true;

    private CanvasGroup group;
    private CanvasGroup Group
    {
        get
        {
            if (! group)
                group = this.GetComponentPerformance<CanvasGroup> ();
            return group;
        }
    }

    float startTime;

	// Update is called once per frame
	void Update () {

        // With duration 2 and 0.5 s since enabling, f is 0.25, so alpha is 0.25 fading in or 0.75
        // fading out; the clamp then holds alpha at its end value.
        float f = (Time.time - startTime) / duration;

        f = Mathf.Clamp(f, 0f,1f);

        Group.alpha = fadeIn ? f : (1f-f);
	}

	void OnEnable(){
        Group.alpha = fadeIn ? 0 : 1;
        startTime = Time.time;
        Debug.Log ("Will do animation!! " + name);
	}
	void OnDisable(){
        Debug.Log ("Will stop animatino...");
        Group.alpha = fadeIn ? 0 : 1;
    }
}
