using UnityEngine;

public class ToggleFloorGroup : MonoBehaviour
{
	public GameObject mainFloor;

    // Start is called before the first frame update
    void Start()
    {
	    // This overwrites any mainFloor assigned in the Inspector.
	    mainFloor=GameObject.Find(" ");
    }

    // Update is called once per frame
    void Update()
    {
	    
    }

    public void HideOrShowFloor()
    {
	    Debug.Log(mainFloor);
    }
}
