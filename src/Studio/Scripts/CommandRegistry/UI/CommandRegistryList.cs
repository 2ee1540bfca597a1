using System;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry.UI
{
    public class CommandRegistryList : ExternalDataSourceInstancer<CommandDefinition, CommandDefinition, CommandRegistryEntry, CommandRegistrySourceProvider>
#if UNITY_EDITOR
        , IHaveSerializedProperty
#endif
    {
#if UNITY_EDITOR
        public new object Property => this;
        GameObject IHaveSerializedProperty.gameObject => gameObject;
#endif
        public InputField searchField;
        
        public void SaveProperty()
        {
        }

        protected override bool AcceptEntry(CommandDefinition value)
        {
            if (value.commandString.StartsWith("-"))
            {
                var other = value.commandString.Split(' ')[0];
                var text = searchField.text.Split(' ')[0];

                return string.IsNullOrEmpty(searchField.text) ||
                       other.ToLowerInvariant().StartsWith(text.ToLowerInvariant());
            }
            
            return string.IsNullOrEmpty(searchField.text) || value.commandString.ToLowerInvariant().StartsWith(searchField.text.ToLowerInvariant());
        }

        public void SelectFirst()
        {
            if (Count == 0)
            {
                return;
            }

            GetAtIndex(0).Select();
            lastSelected = 0;
        }

        private void OnDisable()
        {
            lastSelected = -1;
        }

        private int lastSelected = -1;

        private void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                SelectNext();
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                SelectPrevious();
            }
        }

        public void SelectNext()
        {
            if (Count == 0)
            {
                return;
            }

            if (lastSelected < Count - 1)
            {
                lastSelected++;
            }
            else
            {
                lastSelected = Count - 1;
            }

            GetAtIndex(lastSelected).Select();
        }

        public void SelectPrevious()
        {
            if (lastSelected > -1)
            {
                lastSelected = Mathf.Min(lastSelected, Count) - 1;
            }

            if (lastSelected == -1)
            {
                searchField.Select();
                searchField.ActivateInputField();
                return;
            }

            GetAtIndex(lastSelected).Select();
        }
    }
}
