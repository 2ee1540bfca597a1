/*
 * Sizes this RectTransform to match its parent's rect. The Start coroutine first moves the object
 * far off-screen for one frame, then sets size and pivot, and on the next frame places it. After
 * that, LateUpdate applies the same values every frame.
 */
using System.Collections;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class CanvasFitToParent : MonoBehaviour
{
    /// <summary>
    /// Read by LateUpdate without null checks, so Start must have run first.
    /// </summary>
    RectTransform myTrans;
    RectTransform parentTrans;

    // Start is called before the first frame update
    void Start()
    {
        myTrans = this.GetComponentPerformance<RectTransform>();
        parentTrans = transform.parent.GetComponentPerformance<RectTransform>();

        StartCoroutine(FixSize());
    }

    IEnumerator FixSize()
    {
        // Parks the object at 10000 on every axis for a frame before the first sizing.
        transform.position = Vector3.one * 10000;
        yield return null;
        myTrans.localScale = Vector3.one;
        myTrans.pivot = Vector2.zero;
        myTrans.sizeDelta = new Vector2(parentTrans.rect.width, parentTrans.rect.height);

        yield return null;

        // Pivot is bottom-left, so a parent of 400x300 gives sizeDelta (400, 300) and local
        // position (0, -150).
        myTrans.localPosition = new Vector3(0, -parentTrans.rect.height / 2, 0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        myTrans.localScale = Vector3.one;
        myTrans.pivot = Vector2.zero;
        myTrans.sizeDelta = new Vector2(parentTrans.rect.width, parentTrans.rect.height);
        myTrans.localPosition = new Vector3(0, -parentTrans.rect.height / 2, 0);

    }
}
