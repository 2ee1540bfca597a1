/*
 * Untyped form of a changeable data source: register and unregister change callbacks, read items
 * as IValuable, and get their element type at runtime.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public interface IChangeableDataSourceGeneric
    {
        void RegisterOnChange(OnChangeableDataSourceChanged action);
        void UnregisterOnChange(OnChangeableDataSourceChanged action);
        IReadOnlyList<IValuable> DataListGeneric { get; }
        Type GetDataType();
    }
}
