/*
 * Untyped view entry that reports which data types it accepts and its own data type. It is
 * initialised with an index, a value and a remover, and exposes its GameObject and Transform.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public interface IViewGeneric: IQueueable
    {
        IValuable ValueGeneric { get; }
        GameObject gameObject { get; }
        Transform transform { get; }
        bool AcceptType(Type type);
        void InitGeneric(int index, IValuable value, IRemoveEntry<IValuable> manager);
        Type GetDataType();
    }
}
