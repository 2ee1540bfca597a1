/*
 * Puts a value into the {0} placeholder of _format and raises _onFormat with the text. The
 * overloads let string, object, int and float events bind directly; a format using a placeholder
 * index above {0} throws FormatException, since only one argument is given.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class FormatStringBehaviour : MonoBehaviour
    {
        [TextArea]
        [SerializeField]
        private string _format = "{0}";

        [SerializeField]
        private UnityEventString _onFormat;

        public void Format(string value)
        {
            _onFormat.Invoke(string.Format(_format, value));
        }
        
        public void Format(object value)
        {
            _onFormat.Invoke(string.Format(_format, value));
        }

        public void Format(int value)
        {
            _onFormat.Invoke(string.Format(_format, value));
        }

        public void Format(float value)
        {
            _onFormat.Invoke(string.Format(_format, value));
        }
    }
}
