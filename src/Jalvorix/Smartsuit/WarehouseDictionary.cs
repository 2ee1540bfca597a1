/*
 * Type-keyed registry holding one instance per type, all constrained to H. Set registers an
 * instance under typeof(T) or under an explicit type. Get looks an instance up by the requested
 * type and throws a UnityException when the type is absent. Unset removes an entry if it is
 * present.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public class WarehouseDictionary<H> // should be all derived from an interface or base class (H)
    {
        private bool init = false;
        public T Get<T>() where T : H
        {
            Type t = typeof(T);
            if (dict.ContainsKey(t))
            {
                return (T)dict[t];
            }
            else throw new UnityException("Type not in warehouse");
        }

        
        public void Set<T>(T store) where T : H
        {
            // Dictionary.Add throws ArgumentException if this type is already registered.
            dict.Add(typeof(T), store);
        }

        public void Set<T>(Type type, T store) where T : H
        {
            // An explicit type that is not assignable to H is ignored without any error.
            if (typeof(H).IsAssignableFrom(type))
            {
                dict.Add(type, store);
            }
        }

        public void Unset<T>() where T : H
        {
            if (dict.ContainsKey(typeof(T)))
            {
                dict.Remove(typeof(T));
            }
        }

        public void Clear()
        {
            dict.Clear();
        }


        private Dictionary<Type, H> dict = new Dictionary<Type, H>();
    }
}
