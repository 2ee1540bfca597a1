using UnityEngine;

/// <summary>
/// Both lifecycle methods are empty.
/// </summary>
public class TreeView : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
