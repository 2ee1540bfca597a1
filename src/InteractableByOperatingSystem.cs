using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Selectable))]
public class InteractableByOperatingSystem : Jalvorix.Zalvolin.Studio.InteractabilityController
{
    [SerializeField] private OS _os;
    [SerializeField] private bool _activeOnTrue;
    public override bool Pass()
    {
        // Passes when "running on _os" matches _activeOnTrue; a system other than Windows or Mac
        // counts as None.
        var platform = Application.platform;
        var running = platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor ? OS.WINDOWS
            : platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.OSXEditor ? OS.MAC : OS.None;
        return _os == running == _activeOnTrue;
    }
}
