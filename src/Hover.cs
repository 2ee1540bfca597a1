using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks a hover state and shows it as green for over and red for not over.
/// </summary>
public class Hover : MonoBehaviour
{

    public bool over;
    public Image image;

    public void doOver()
    {
        over = true;
        image.color = Color.green;
    }
    public void stopOver()
    {
        over = false;
        image.color = Color.red;
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
