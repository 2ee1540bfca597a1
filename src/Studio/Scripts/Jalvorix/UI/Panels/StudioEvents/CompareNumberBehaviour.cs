/*
 * Base for components that derive a value from two inputs, A and B, and raise an event only when
 * that value changes. Each setter stores its input and re-evaluates. Subclasses supply GetNewValue
 * and Evaluate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public abstract class CompareNumberBehaviour<T,H> : MonoBehaviour where T : System.IComparable where H : UnityEvent<T>
{

    [SerializeField]
    private H _maxValueChange;

    [SerializeField]
    protected T A;
    [SerializeField]
    protected T B;

    private T _previousValue;

    public void SetA(T inA)
    {
        A = inA;
        EvaluateAndTriggerEvent();
    }

    public void SetB(T inB)
    {
        B = inB;
        EvaluateAndTriggerEvent();
    }

    private void EvaluateAndTriggerEvent()
    {
        var value = GetNewValue();
        // _previousValue starts as default(T), so a first result equal to it, such as 0 for int,
        // raises nothing.
        if (Equals(value, _previousValue))
            return;

        _previousValue = value;
        _maxValueChange.Invoke(_previousValue);
    }

    protected abstract T GetNewValue();

    protected abstract bool Evaluate(T value, T oldValue);

}
}
