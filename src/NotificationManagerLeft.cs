/*
 * Registers as IL rather than I; its empty LateUpdate never repositions the container.
 */
using UnityEngine;

public class NotificationManagerLeft : NotificationManager
{
    public static NotificationManagerLeft IL;

    protected new void LateUpdate()
    {
        
    }

    protected new void Awake()
    {
        IL = this;
    }
}
