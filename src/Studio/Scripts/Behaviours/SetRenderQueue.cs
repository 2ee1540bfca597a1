/*
 * Sets one render queue value on every material of a renderer, at start, every frame, or when
 * called.
 */
using UnityEngine;

namespace Studio.Scripts.Behaviours
{
    public partial class SetRenderQueue : MonoBehaviour
    {
        private void Start()
        {
            if (!_renderer) { _renderer = GetComponent<Renderer>(); }
            if (_doItOnStart) { SetQueueTo(_queue); }
        }

        private void LateUpdate()
        {
            if (_doItAlways) { SetQueueTo(_queue); }
        }

        public void SetQueueTo(int renderValue)
        {
            // Storing the value means later per-frame repeats use the latest call's queue.
            _queue = renderValue;
            var materials = _renderer.materials;
            foreach (var m in materials)
            {
                m.renderQueue = renderValue;
            }
            // Assigning the edited array back applies it to the renderer.
            _renderer.materials = materials;
        }
    }
}
