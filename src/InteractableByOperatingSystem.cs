using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Selectable))]
public class InteractableByOperatingSystem : Jalvorix.Zalvolin.Studio.InteractabilityController
{
    [SerializeField] private OS _os;
    [SerializeField] private bool _activeOnTrue;
    public override bool Pass()
    {
        // Parsed as (_os == OS.None) == _activeOnTrue, so it passes when "no OS set" matches
        // _activeOnTrue; the OS value itself is never compared with the running system.
        return _os == OS.None == _activeOnTrue;
    }
}
