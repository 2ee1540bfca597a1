/*
 * Forces one immediate layout rebuild of this RectTransform in the first LateUpdate after each
 * enable, then idles until the next enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LateLayoutRebuild : MonoBehaviour
{
    bool pendingUpdate;

    void OnEnable()
    {
        pendingUpdate = true;
    }

    void LateUpdate()
    {
        if(pendingUpdate)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            pendingUpdate = false;
        }
    }
}
