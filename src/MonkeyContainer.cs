/*
 * Component that only exposes an Inspector-assigned array of transforms.
 */
using UnityEngine;

public class MonkeyContainer : MonoBehaviour
{
    public Transform[] monkeys;
}
