/*
 * Forwards a ScriptableSource's add and remove notifications as events tagged with a configured
 * InputSource. With a positive delay, added values are collected and released together once no new
 * value has arrived for that many milliseconds. Update checks this against real time.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DataToInputSourceBehaviour : MonoBehaviour
{
    [SerializeField]
    private ScriptableSource _source;
    [SerializeField]
    private InputSource _input;
    [SerializeField]
    private int _delayValuableAddedMs;

    [SerializeField]
    private UnityEventInputString _onValuableAdded;
    [SerializeField]
    private UnityEventInput _onItemRemoved;

    /// <summary>
    /// A negative value means no batch is waiting; only a positive time is checked.
    /// </summary>
    private float _timeToRaise = -1;
    private System.Collections.Generic.List<string> _valuablesAdded;

    private void Start()
    {
        _source.OnAddValuable += TriggerAddedValuable;
        _source.OnRemoveItem += TriggerRemovedItem;
        if (_delayValuableAddedMs > 0)
        {
            // The list exists only when delaying, which matches the check in TriggerAddedValuable.
            _valuablesAdded = new System.Collections.Generic.List<string>();
        }
    }

    private void Update()
    {
        if (_timeToRaise > 0 && Time.realtimeSinceStartup > _timeToRaise)
        {
            _timeToRaise = -1;
            // Copying and clearing before invoking lets handlers add new values without changing
            // the list being walked. Those values go into the next batch.
            var batch = _valuablesAdded.ToArray();
            _valuablesAdded.Clear();
            foreach (var value in batch)
            {

                _onValuableAdded.Invoke(_input, value);
            }
        }
    }

    private void TriggerAddedValuable(string value)
    {
        if (_delayValuableAddedMs > 0)
        {
            _valuablesAdded.Add(value);
            // Each add pushes the deadline out again: with 500 ms, adds at 1.0 s and 1.3 s both go
            // out after 1.8 s of real time.
            _timeToRaise = Time.realtimeSinceStartup + _delayValuableAddedMs * 0.001f;

            return;
        }

        _onValuableAdded.Invoke(_input, value);
    }

    private void TriggerRemovedItem()
    {
        _onItemRemoved.Invoke(_input);
    }

    private void OnDestroy()
    {
        _source.OnAddValuable -= TriggerAddedValuable;
        _source.OnRemoveItem -= TriggerRemovedItem;
    }
}
}
