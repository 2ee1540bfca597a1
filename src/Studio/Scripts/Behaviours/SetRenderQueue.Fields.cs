/*
 * Serialized settings: the renderer, a render queue number and two flags, all kept in the
 * inspector.
 */
using UnityEngine;

namespace Studio.Scripts.Behaviours
{
    public partial class SetRenderQueue
    {
        [SerializeField] private Renderer _renderer;
        [SerializeField] private int _queue;
        [SerializeField] private bool _doItOnStart;
        [SerializeField] private bool _doItAlways;
    }
}
