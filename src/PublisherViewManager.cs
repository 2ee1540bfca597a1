/*
 * A component that offers SetPublisher, which takes a publisher entry GameObject.
 */
using UnityEngine;


public class PublisherViewManager : MonoBehaviour
{
    public void SetPublisher(GameObject PublisherEntry)
    {
    }
}
