/*
 * Finds the object tagged "GameObjectToHide" at start, replacing any Inspector value, and
 * HideGameObject flips its active state on each call.
 */
using UnityEngine;

public class HideOrShowOtherElement : MonoBehaviour
{
    public GameObject GameObjectToHide;

    // Start is called before the first frame update
    void Start()
    {
        GameObjectToHide = GameObject.FindGameObjectWithTag("GameObjectToHide");
    }

    public void HideGameObject()
    {
        if (GameObjectToHide.activeInHierarchy)
            GameObjectToHide.SetActive(false);
        else
            GameObjectToHide.SetActive(true);
    }
}
