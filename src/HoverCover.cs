/*
 * Shows or hides a container GameObject on pointer enter and exit. onEnter and onExit switch each
 * handler on, and showOnHover and showOnExit give the active state to apply. When the container is
 * being shown, it can also be reparented under this object, moved to the anchor and have a
 * HoverOptioner run. Start applies showOnStart, and OnDisable always hides the container.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HoverCover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject container;
    public Transform anchor;
    public HoverOptioner options;
    [SerializeField] public bool showOnHover = false;
    public bool showOnExit = false;
    public bool onEnter = false;
    public bool onExit;
    public bool showOnStart = false;
    public bool makeChild;

    // Start is called before the first frame update
    void Start()
    {
        container.SetActive(showOnStart);
    }

    public  void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter) {

            container.SetActive(showOnHover);
            // SetParent keeps the world position, so the container only moves if the anchor step
            // below applies.
            if (showOnHover && makeChild) {
                container.transform.SetParent(transform);
            }
            if (anchor && showOnHover) {
                // Set after reparenting, so the container lands exactly on the anchor's world
                // position whatever its new parent.
                container.transform.position = anchor.position;
            }
            if (options && showOnHover) {
                options.Execute();
            }

        }
    }

    public  void OnPointerExit(PointerEventData eventData)
    {
        if (onExit) {
            container.SetActive(showOnExit);
            if (showOnExit && makeChild) {
                container.transform.SetParent(transform);
            }
            if (anchor && showOnExit) {
                container.transform.position = anchor.position;
            }
            if (options && showOnExit) {
                options.Execute();
            }
        }
    }

    void OnDisable()
    {
        // Hides the container whenever this component is disabled, even if neither pointer handler
        // is enabled.
        container.SetActive(false);
    }
}
