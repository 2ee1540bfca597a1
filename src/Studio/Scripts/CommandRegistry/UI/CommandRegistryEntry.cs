using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry.UI
{
    public class CommandRegistryEntry : DataViewEntry<CommandDefinition>
#if UNITY_EDITOR
        , IHaveSerializedProperty
#endif
    {
#if UNITY_EDITOR
        public new object Property => this;
        GameObject IHaveSerializedProperty.gameObject => gameObject;
#endif
        [SerializeField] private InputField _command = null;
        
        public void SaveProperty()
        {
        }

        public void Execute()
        {
            Value.Execute(_command.text);
        }

        public void HidePanelIfNecessary()
        {
            if (!Value.hasOutput)
            {
                this.GetComponentInParentPerformance<IStudioPanel>().PanelVisibility = false;
            }
        }

        public void Select()
        {
            this.GetComponentPerformance<Button>().Select();
        }
    }
}
