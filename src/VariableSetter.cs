/*
 * Asset base that pairs a value-writing action with a check of whether that value currently holds.
 */
using UnityEngine;

public abstract class VariableSetter : ScriptableObject
{
    public abstract void SetValue();
    public abstract bool IsTrue();
}
