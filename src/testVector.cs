using UnityEngine;

public class testVector : MonoBehaviour
{
    public Color color;
    
    // Update is called once per frame
    void Update()
    {
        // Draws this object's forward direction from its position each frame.
        drawVector.Singleton.DrawVector(transform.position, transform.forward, color);
    }
}
