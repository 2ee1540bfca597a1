/*
 * Contract to evaluate a condition and execute, plus a way to mark it dirty.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics.Behaviours
{
    public interface IConditionalEvent
    {
        void EvaluateAndExecute();
        void Dirty();
    }
}
