/*
 * Serializable button settings that pair a flag for whether to update a button's interactable
 * state with the CompareState used to decide that state.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio {
[Serializable]
public struct ButtonGenericSettings {
    [Tooltip("If checked it will update the button interactable state")]
    public bool updateButtonState;

    [Tooltip("This will be used to check if the button should be clickable or not.")]
    public CompareState state;
}
}
