/*
 * Queueable object that can be deinitialised through DeInit.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Generics
{
    public interface IQueueable
    {
        void DeInit();
    }
}
