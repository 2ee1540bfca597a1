/*
 * Creates a Vector3 position widget for each filter field marked UseWidget. It keeps each filter's
 * widgets and change handlers in static dictionaries keyed by the filter. Drags write straight
 * into the filter through reflection and notify it, and the end of a drag becomes one undoable
 * command. Changes to the filter from elsewhere flow back into the widget. DestroyWidgetsForFilter
 * undoes both and must run before the same filter is instantiated again.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Widgets;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class FilterWidgetInstantiator
    {
        private static Dictionary<Filter, List<PositionWidget>> filterToWidget = new Dictionary<Filter, List<PositionWidget>>();
        private static Dictionary<Filter, List<Filter.OnFilterEvent>> filterToChangeHandler = new Dictionary<Filter, List<Filter.OnFilterEvent>>();

        public static void InstantiateWidgetsForFilter(Filter filter)
        {
            // Add throws if the filter already has widgets, unlike the indexer on the next line,
            // so each filter is instantiated once between destroys.
            filterToWidget.Add(filter, new List<PositionWidget>());
            filterToChangeHandler[filter] = new List<Filter.OnFilterEvent>();
            foreach (FilterField field in filter.Fields)
            {
                if (!SupportsPositionWidget(field))
                    continue;

                PositionWidget widget = StudioWidget<Vector3>.CreateWidget<PositionWidget>(field.attr.Title, (Vector3)field.info.GetValue(filter));
                FilterField persistentField = field;
                // Shared by the lambdas below: set at drag start, so the command made at drag end
                // carries the pre-drag value for undo.
                Vector3 oldValue = Vector3.zero;

                widget.OnDragStart += () =>
                {
                    oldValue = widget.Value;
                };
                widget.OnChange += () =>
                {
                    // Each intermediate drag value is written into the field at once. Only
                    // OnChangeDone creates a command, so a whole drag undoes as one step.
                    persistentField.info.SetValue(filter, widget.Value);
                    filter.PUpdatedFromWidgets();
                    filter.NotifyChange();
                };
                widget.OnChangeDone += () =>
                {
                    CommandManager.Execute(new CommandFilterField(filter, field, widget.Value, oldValue));
                };
                // Keeps the widget in step when the filter changes elsewhere. This handler is
                // unsubscribed in DestroyWidgetsForFilter.
                Filter.OnFilterEvent onFilterChange = () =>
                {
                    widget.Value = (Vector3)field.info.GetValue(filter);
                };
                filter.OnChange += onFilterChange;
                filterToChangeHandler[filter].Add(onFilterChange);

                filterToWidget[filter].Add(widget);
            }
        }

        private static bool SupportsPositionWidget(FilterField field)
        {
            return field.attr.UseWidget && field.info.FieldType == typeof(Vector3);
        }

        /// <summary>
        /// Does nothing for a filter without widgets; handlers are unsubscribed only for filters
        /// registered in filterToWidget.
        /// </summary>
        public static void DestroyWidgetsForFilter(Filter filter)
        {
            if (filterToWidget.ContainsKey(filter))
            {
                foreach (PositionWidget widget in filterToWidget[filter])
                {
                    widget.DestroyWidget();
                }
                filterToWidget.Remove(filter);
                if (filterToChangeHandler.ContainsKey(filter))
                {
                    foreach (Filter.OnFilterEvent handler in filterToChangeHandler[filter])
                    {
                        filter.OnChange -= handler;
                    }
                    filterToChangeHandler.Remove(filter);
                }
            }
        }
    }
}
