/*
 * Splits a Vector2 into two float events, sending x to _onExposeX first and then y to _onExposeY.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class Vector2AxisExpose : MonoBehaviour
    {
        [SerializeField] private UnityEventFloat _onExposeX;
        [SerializeField] private UnityEventFloat _onExposeY;


        public void Expose(Vector2 value)
        {
            _onExposeX.Invoke(value.x);
            _onExposeY.Invoke(value.y);
        }
    }
}
