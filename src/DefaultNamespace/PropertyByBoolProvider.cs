/*
 * Hands child property components one of two assets, propertyOnTrue or propertyOnFalse, chosen by
 * a bool read through the inherited path lookup. It therefore acts both as a property reader and
 * as a property owner, and its SaveProperty is empty.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Properties;
using UnityEngine;

namespace DefaultNamespace
{
    public class PropertyByBoolProvider : PropertyBehaviour, IHaveSerializedProperty
    {
        public ScriptableObject propertyOnTrue;
        public ScriptableObject propertyOnFalse;
        /// <summary>
        /// The owner search starts from the parent transform, not this object, which itself
        /// implements IHaveSerializedProperty.
        /// </summary>
        protected override IHaveSerializedProperty SerializedProperty => transform.parent.GetComponentInParentPerformance<IHaveSerializedProperty>();

        protected override PropertyType Conversion { get; } = PropertyType.Bool;

        protected override string GetStringValue()
        {
            return "";
        }

        public object Property
        {
            get
            {
                return GetPropertyAs<bool>() ? propertyOnTrue : propertyOnFalse;
            }
        }

        public void SaveProperty()
        {
            
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
