/*
 * Runs a filter method from a button and records its effect as a CommandFilterButton holding JSON
 * snapshots of the filter from before and after the call. A method that returns false is treated
 * as not yet finished, and the after-snapshot waits for the filter's next OnPreprocessed event.
 * The value methods return constants, so the base SetValue never records anything.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    public class FilterFieldButton : FilterFieldAbstract<int, FilterMethod> {

        private Filter beforeFilter;
        private Filter afterFilter;

        public void Execute() {
            // Serializing to JSON and back yields a separate Filter, so later edits to the live
            // filter do not alter this snapshot.
            beforeFilter = StudioSerializerUtility.FromJSon<Filter>(StudioSerializerUtility.ToJson(filter, null));
            
            if (field.info.ReturnType != typeof(bool)) {
                field.info.Invoke(filter, new object[] { });
                afterFilter = StudioSerializerUtility.FromJSon<Filter>(StudioSerializerUtility.ToJson(filter, null));
                CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
            }
            else {
                if ((bool)field.info.Invoke(filter, new object[] { })) {
                    afterFilter = StudioSerializerUtility.FromJSon<Filter>(StudioSerializerUtility.ToJson(filter, null));
                    CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
                }
                else {
                    filter.OnPreprocessed += Filter_OnPreprocessed;
                }
                    
            }
        }

        private void Filter_OnPreprocessed() {
            // Unsubscribing first means each subscription records exactly once.
            filter.OnPreprocessed -= Filter_OnPreprocessed;
            afterFilter = StudioSerializerUtility.FromJSon<Filter>(StudioSerializerUtility.ToJson(filter, null));
            CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
        }

        public override int GetValue() {
            return 1;
        }

        protected override void UpdateValue() {
        }

        protected override void Filter_OnChange() {
        }

        protected override int GetParsableValue() {
            return 1;
        }

        protected override bool AreValuesDifferent(int first, int second)
        {
            return false;
        }
    }
}
