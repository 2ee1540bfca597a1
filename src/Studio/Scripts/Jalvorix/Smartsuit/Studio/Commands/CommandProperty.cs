/*
 * An undoable command that writes a new value into one field or property of an owner object
 * through reflection. The old value is read in the constructor, so the command must be built
 * before the target is changed. Do writes the new value without saving. Redo writes it and then
 * calls SaveProperty on the provider. Undo restores the old value and saves.
 */
using System.Reflection;
using Studio.Scripts.Definitions;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Commands
{
    public class CommandProperty : CommandAbstract
    {
        private readonly FieldInfo _field;
        private readonly PropertyInfo _property;

        private readonly object _owner;
        private readonly object _oldValue;
        private readonly object _newValue;

        private readonly IHaveSerializedProperty _propertyProvider;

        /// <summary>
        /// Shared setup for both public constructors. It sets neither _field nor _property, so each
        /// public constructor fills exactly one of them.
        /// </summary>
        private CommandProperty(IHaveSerializedProperty propertyProvider, object owner, object value)
        {
            _owner = owner;
            _newValue = value;
            _propertyProvider = propertyProvider;
        }

        public CommandProperty(IHaveSerializedProperty propertyProvider,FieldInfo field, object owner, object value) 
            : this(propertyProvider, owner, value)
        {
            _field = field;
            _oldValue = field.GetValue(owner);
        }

        public CommandProperty(IHaveSerializedProperty propertyProvider,PropertyInfo field, object owner, object value) 
            : this(propertyProvider, owner, value)
        {
            _property = field;
            _oldValue = field.GetValue(owner);
        }

        /// <summary>
        /// The constructors set only one of _field and _property, so exactly one write happens
        /// here.
        /// </summary>
        protected override void DoInternal()
        {
            if (_field != null)
            {
                _field.SetValue(_owner, _newValue);
            }

            if (_property != null)
            {
                _property.SetValue(_owner, _newValue);
            }
        }

        /// <summary>
        /// Do ends in DoInternal, so this is the same write followed by persisting through the
        /// provider.
        /// </summary>
        protected override void RedoInternal()
        {
            Do();
            _propertyProvider.SaveProperty();
        }

        protected override void UndoInternal()
        {
            if (_field != null)
            {
                _field.SetValue(_owner, _oldValue);
                _propertyProvider.SaveProperty();
            }

            if (_property != null)
            {
                _property.SetValue(_owner, _oldValue);
                _propertyProvider.SaveProperty();
            }
        }
    }
}
