/*
 * Each frame, makes a panel interactable or not based on whether a studio key is held, using a
 * CanvasGroup to gate input and fade the panel.
 */
using UnityEngine;
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Experimental.AI;
using NorreNix;

public class InteractableChanger : MonoBehaviour
{
    public StudioKey key = StudioKey.SPECIAL_KEY;
    public float nonInteractableAlpha = 0.3f;
    public bool disableOnKey = true;

    CanvasGroup group;

    void Start ()
    {
        // Reuses an existing CanvasGroup or adds one, so Update always has a group to drive.
        group = this.GetComponentPerformance<CanvasGroup>();

        if (!group)
        {
            group     = this.gameObject.AddComponent<CanvasGroup>();
        }
    }

	void Update ()
    {
        // With disableOnKey set, holding the key locks and dims the panel. Otherwise the panel is
        // locked and dimmed until the key is held. Alpha switches between 1 and
        // nonInteractableAlpha, which defaults to 0.3.
        if (disableOnKey)
        {
            group.interactable   = !StudioInput.GetKey(key);
            group.blocksRaycasts = !StudioInput.GetKey(key);
            group.alpha = StudioInput.GetKey(key) ? nonInteractableAlpha : 1;
        }
        else
        {
            group.interactable   = StudioInput.GetKey(key);
            group.blocksRaycasts = StudioInput.GetKey(key);
            group.alpha = StudioInput.GetKey(key) ? 1 : nonInteractableAlpha;
        }
    }
}
