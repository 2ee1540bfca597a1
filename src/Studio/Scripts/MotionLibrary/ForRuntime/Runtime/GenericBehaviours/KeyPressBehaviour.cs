/*
 * Fires, every frame, the event of each entry whose key went down that frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    public class KeyPressBehaviour : MonoBehaviour
    {
        [SerializeField] private List<KeyBehaviourEvent> keyPressEvents = new();
        
        [Serializable]
        public struct KeyBehaviourEvent
        {
            public KeyCode keyPress;
            public UnityEvent onPress;
        }

        void Update()
        {
            for (var i = 0; i < keyPressEvents.Count; i++)
            {
                // GetKeyDown is true only on the frame the key is pressed, so holding a key does
                // not repeat the event. Two entries with the same key both fire.
                if (Input.GetKeyDown(keyPressEvents[i].keyPress))
                {
                    keyPressEvents[i].onPress?.Invoke();
                }
            }
        }
    }
}
