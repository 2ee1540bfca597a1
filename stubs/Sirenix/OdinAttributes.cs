// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): they keep their arguments; no inspector draws them.
using System;

namespace Sirenix.OdinInspector
{
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ShowInInspectorAttribute : Attribute
    {
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class RequiredAttribute : Attribute
    {
    }

    public class DisableInPlayModeAttribute : Attribute
    {
    }

    public class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// Only this overload exists; Odin's ShowIf also takes a value to compare the member
        /// against.
        /// </summary>
        public ShowIfAttribute(string condition, bool animate = true)
        {
            Condition = condition;
            Animate = animate;
        }

        public string Condition { get; }

        public bool Animate { get; }
    }

    public class EnableIfAttribute : Attribute
    {
        public EnableIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }
}
