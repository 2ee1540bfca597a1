/*
 * A serializable UnityEvent carrying a bool, so listeners can be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TutorialBoolEvent : UnityEvent<bool> { }
