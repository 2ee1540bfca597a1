/*
 * Hosts stacked notifications in a container and keeps that container just above the recorder
 * panel area. Awake publishes the instance as I, which is cleared on destroy. ShowNotification
 * clones the template and calls Init before activation so the clone's Start sees the options, then
 * puts it first in the container. ShowNotificationAtScreen places a clone at a screen point under
 * this object's parent, outside the repositioned container. Pointer enter and exit set Hovering.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;

public class NotificationManager : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Notification notificationTemplate;
    public RectTransform container;
    public static NotificationManager I;
    public bool Hovering { get; private set; }
    private RectTransform bottomRect;


    bool lockedUp = false;

    protected void Awake()
    {
        I = this;
    }

    private void Start()
    {
        // bottomRect is RecorderPanel's parent; its top edge is where the container sits.
        bottomRect = RecorderPanel.I.transform.parent.GetComponentPerformance<RectTransform>();
    }

    private void OnDestroy()
    {
        if (I == this) { I = null; }
    }

    protected void LateUpdate()
    {
        // While locked, and while the desired y is at or below the container's y times the scale
        // factor, the container stays put. The lock persists only while the container holds more
        // than one child.
        if (lockedUp && DesiredPosition.y <= container.transform.position.y * UIScaler.I.scaleFactor.Value)
        {
            lockedUp = container.childCount > 1;
        } 
        else
        {
            container.transform.position = DesiredPosition;
            // Locks only when the bottom area sits exactly at y 0 and several notifications are
            // stacked.
            lockedUp = bottomRect.transform.position.y == 0 && container.childCount > 1;
        }
    }

    /// <summary>
    /// Top of bottomRect in screen units, floored at 0. Example: y 0, height 100 and scaleFactor
    /// 1.5 give 150.
    /// </summary>
    Vector3 DesiredPosition => new Vector3(container.transform.position.x, Mathf.Max(0, bottomRect.transform.position.y + bottomRect.rect.height * UIScaler.I.scaleFactor.Value), container.transform.position.z);

    public Notification ShowNotification(NotificationOptions options)
    {
        Notification notif = Object.Instantiate<Notification>(notificationTemplate);
        notif.Init(options);
        notif.gameObject.SetActive(true);
        notif.transform.SetParent(container);
        notif.transform.localScale = Vector3.one;
        notif.transform.SetAsFirstSibling();
        if (options.forceOnTop)
        {
            notif.ForceOnTop();
        }
        return notif;
    }

    public Notification ShowNotificationAtScreen(NotificationOptions options, Notification template, Vector2 screenPos)
    {
        Notification notif = Object.Instantiate<Notification>(template);
        notif.Init(options);
        notif.gameObject.SetActive(true);
        notif.transform.SetParent(this.transform.parent);
        notif.transform.localScale = Vector3.one;
        notif.transform.position = screenPos;
        notif.transform.SetAsFirstSibling();
        if (options.forceOnTop)
        {
            notif.ForceOnTop();
        }
        return notif;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hovering = false;
        eventData.Use();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Hovering = true;
        eventData.Use();
    }
}
