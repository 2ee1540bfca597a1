/*
 * CheckOrder starts a coroutine on this component; the coroutine yields once, waiting a single
 * frame, and then finishes.
 */
using System.Collections;
using UnityEngine;

public class ReorderPluginItem : MonoBehaviour
{
    [SerializeField] private string pluginName;

    [SerializeField] private int OrderBeforeLast;
    
    public void CheckOrder(string name)
    {
        StartCoroutine(CheckOrderIE(name));
    }

    private IEnumerator CheckOrderIE(string name)
    {
        yield return null;
    }
}
