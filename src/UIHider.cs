using UnityEngine;

/// <summary>
/// component hider
/// </summary>
public class UIHider : MonoBehaviour
{
  /// <summary>
  /// key to press to toggle display
  /// </summary>
  public KeyCode toggleKC;

  /// <summary>
  /// the element to hide
  /// </summary>
  public Behaviour component;

  void Start()
  {
    // The hidden component must sit on this object; otherwise an error is logged, but toggling
    // still goes on.
    if (component.gameObject != gameObject)
    {
      Debug.LogError("Bad ref", this);
    }
  }

  void Update()
  {
    if (Input.GetKeyDown(toggleKC))
    {
      // Only the component is switched off, so the object and its other components stay active.
      component.enabled = !component.enabled;
    }
  }
}
