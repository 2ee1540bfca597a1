/*
 * Keeps controlObject active while this component lives: it is activated at Start, reactivated
 * each frame if switched off, and deactivated on destroy.
 */
using UnityEngine;

public class ActiveOnLifetime : MonoBehaviour
{
    public GameObject controlObject;

    private void Start()
    {
        controlObject.SetActive(true);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!controlObject.activeSelf) controlObject.SetActive(true);
    }

    private void OnDestroy()
    {
        controlObject.SetActive(false);
    }
}
