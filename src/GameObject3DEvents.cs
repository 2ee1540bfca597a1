/*
 * Holds two UnityEvents, editable in the inspector, for mouse enter and exit.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameObject3DEvents : MonoBehaviour
{
    [Header("Remove me")]
    [Space]
    public UnityEvent mouseEnter;
    public UnityEvent mouseExit;
    
}
