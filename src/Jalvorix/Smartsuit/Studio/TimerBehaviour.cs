/*
 * Counts down from a set time in Update, reporting the remaining time and the progress each frame,
 * then raises a done event when the time runs out. Run restarts the countdown from the full time,
 * and Cancel stops it without raising done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
[System.Serializable]
public class UnityEventFloat : UnityEvent<float>
{
}

public class TimerBehaviour : MonoBehaviour
{
    [SerializeField]
    private float _time;
    [SerializeField]
    private UnityEventFloat _onTick;
    [SerializeField]
    private UnityEventFloat _onNormalizedTick;
    [SerializeField]
    private UnityEvent _onDone;
    [SerializeField]
    private bool _startOnStart;

    private bool _running;
    private float _currentTime;

    private void Start()
    {
        if (_startOnStart)
            Run();
    }

    [ContextMenu("Run")]
    public void Run()
    {
        _running = true;
        _currentTime = _time;
    }

    public void Cancel()
    {
        _running = false;
    }

    private void Update()
    {
        if (!_running)
            return;

        // This uses scaled frame time, so the countdown follows Time.timeScale.
        _currentTime -= Time.deltaTime;
        _onTick.Invoke(_currentTime);
        // Progress runs from 0 to 1: with _time 2 and 0.5 s gone, 1 - 1.5/2 = 0.25. The last tick
        // can go slightly past 1.
        _onNormalizedTick.Invoke(1f - _currentTime / _time);
        // Ticks are sent before this check, so the final frame reports a remaining time at or
        // below zero.
        if (_currentTime > 0.0f)
            return;

        _running = false;
        _onDone.Invoke();
    }
}
}
