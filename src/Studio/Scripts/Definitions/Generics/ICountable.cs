/*
 * Contract exposing a read-only integer Count of held items.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public interface ICountable
    {
        int Count { get; }
    }
}
