/*
 * Exposes an untyped read-only valuable list together with the runtime Type of its items.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public interface IHaveValuableList
    {
        IReadOnlyList<IValuable> ValuableList { get; }
        Type ValuableListType { get; }
    }
}
