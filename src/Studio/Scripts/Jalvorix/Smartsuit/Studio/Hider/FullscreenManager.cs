/*
 * Toggles the shared fullscreen flag on a key press, but only while a solution with a non-empty
 * path is open. Each frame it copies the flag into the static StateVisible for other code to read.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Hider
{
    public class FullscreenManager : MonoBehaviour
    {
        public static bool StateVisible { get; private set; } = true;
        
        public KeyCode code;
        [SerializeField] private BoolVariable _fullscreen;
        [SerializeField] private SolutionVariable _currentSolution;

        private void Update()
        {
            if (IsSolutionOpen && Input.GetKeyDown(code))
            {
                _fullscreen.Toggle();
            }

            StateVisible = _fullscreen.Value;
        }

        private bool IsSolutionOpen => !string.IsNullOrEmpty(_currentSolution?.Value?.path);
    }
}
