/*
 * A drop target that receives the dragged GameObject in every call. AllowDrop returns whether it
 * is accepted, the two prepare calls start and stop readiness, and HandleDrop takes the drop.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public interface IHandleDrop
    {
        bool AllowDrop(GameObject gameObject);
        void PrepareForDrop(GameObject gameObject);
        void StopPrepareForDrop(GameObject gameObject);
        void HandleDrop(GameObject gameObject);

        GameObject gameObject { get; }
    }
}
