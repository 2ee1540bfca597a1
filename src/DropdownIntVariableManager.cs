/*
 * Copies the StudioDropdown's current value into the IntVariable each time ToggleChange is called;
 * nothing else triggers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownIntVariableManager : MonoBehaviour
{
    [SerializeField]
    private IntVariable _variable;

    [SerializeField]
    private StudioDropdown _dropDown;

    public void ToggleChange()
    {
        _variable.Value = _dropDown.value;
    }
}
