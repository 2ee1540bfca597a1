/*
 * Polls a TMP text every frame and raises a string event with the new text when it differs from
 * the previous frame's text. It can also fire on enable, or be limited to one firing per
 * ResetTrigger call.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Events
{
    public class OnTMPTextChangeBehaviour : SerializedMonoBehaviour
    {
        [SerializeField] bool TriggerOnEnabled = true;
        [SerializeField] private TMP_Text TextComponent;
        [SerializeField] private UnityEventString _onChangeEvent;
        [SerializeField] bool TriggerOnlyOnce = false;
        private string _previousValue;

        /// <summary>
        /// Starts true, so with TriggerOnlyOnce set, Update fires nothing until ResetTrigger is
        /// called, and then fires only once.
        /// </summary>
        [ShowInInspector]
        [ReadOnly]
        private bool _hasTriggeredOnce = true; // To only trigger once

        private void Awake()
        {
            // Cached here so the starting text is not reported as a change on the first Update.
            _previousValue = TextComponent.text;
        }

        private void OnEnable()
        {
            if (TriggerOnEnabled) RaiseOnChange();
        }

        private void Update()
        {
            // Check if it should trigger
            if (!TriggerOnlyOnce || !_hasTriggeredOnce)
            {
                // Check if the property has changed
                if (TextComponent.text != _previousValue)
                {
                    // Setting this is what stops later changes from firing when TriggerOnlyOnce is
                    // on.
                    _hasTriggeredOnce = true;
                    // If it has changed then trigger the event
                    RaiseOnChange();
                }
            }
            
            // Update our previous value
            _previousValue = TextComponent.text;
        }
        
        private void RaiseOnChange()
        {
            _onChangeEvent?.Invoke(TextComponent.text);
        }

        /// <summary>
        /// Re-arms the single firing used when TriggerOnlyOnce is set.
        /// </summary>
        public void ResetTrigger()
        {
            _hasTriggeredOnce = false;
        }
    }
}
