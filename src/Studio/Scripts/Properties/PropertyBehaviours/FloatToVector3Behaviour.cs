/*
 * Turns one float from a UnityEvent into a Vector3 and sends it on _onConvert. Each single-axis
 * method puts the input on one axis and takes the other two from _template. ApplyTemplate sends
 * the template as it is, and none of these methods change it.
 */
using Studio.Scripts.Properties;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventVector3 : UnityEvent<Vector3> {}
    
    public class FloatToVector3Behaviour : MonoBehaviour
    {
        [SerializeField] private UnityEventVector3 _onConvert;
        [SerializeField] private Vector3 _template;
        
        public void ConvertX(float value)
        {
            _onConvert.Invoke(new Vector3(value, _template.y, _template.z)); 
        }

        public void ConvertY(float value)
        {
            _onConvert.Invoke(new Vector3(_template.x, value, _template.z));
        }
        
        public void ConvertZ(float value)
        {
            _onConvert.Invoke(new Vector3(_template.x, _template.y, value));
        }
        
        /// <summary>
        /// All three axes take the input and _template is ignored, so ConvertXYZ(2) sends (2, 2,
        /// 2).
        /// </summary>
        public void ConvertXYZ(float value)
        {
            _onConvert.Invoke(new Vector3(value, value, value));
        }
        
        public void ApplyTemplate()
        {
            _onConvert.Invoke(_template);
        }
    }
}
