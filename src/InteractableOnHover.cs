/*
 * At Start, adds an EventTrigger to frame whose pointer enter and exit turn select's interactable
 * on and off, then calls HoverExit so the control starts non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InteractableOnHover : MonoBehaviour {


    public RectTransform frame;
    public Selectable select;

    void Start()
    {


        if (frame)
        {

            var trigger = frame.gameObject.AddComponent<EventTrigger>();
            var root = new EventTrigger.Entry();
            root.eventID = EventTriggerType.PointerEnter;
            root.callback.AddListener((data) => { HoverEnter(); });
            trigger.triggers.Add(root);

            root = new EventTrigger.Entry();
            root.eventID = EventTriggerType.PointerExit;
            root.callback.AddListener((data) => { HoverExit(); });
            trigger.triggers.Add(root);

        }
        else
        {
            // Without a frame only an error is logged; HoverExit still runs, so select stays
            // non-interactable.
            Debug.LogError("inputTarget missing for " + name);
        }

        HoverExit();
    }

    public void HoverEnter()
    {
        select.interactable = true;
    }

    public void HoverExit()
    {
        select.interactable = false;
    }
}
