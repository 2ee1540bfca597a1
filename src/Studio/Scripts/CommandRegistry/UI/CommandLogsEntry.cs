using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;
namespace Studio.Scripts.CommandRegistry.UI
{
    public class CommandLogsEntry : DataViewEntry<StringValuable>
#if UNITY_EDITOR
        , IHaveSerializedProperty
#endif
    {
#if UNITY_EDITOR
        public new object Property => this;
        GameObject IHaveSerializedProperty.gameObject => gameObject;
#endif
        public void SaveProperty()
        {
        }
    }
}
