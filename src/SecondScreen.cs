using UnityEngine;
/// <summary>
/// Destroys itself
/// </summary>
public class SecondScreen : MonoBehaviour
{
    public void Close()
    {
        // This destroys the whole GameObject, not just this component.
        Destroy(gameObject);
    }
}
