/*
 * Snapshots the instance fields of an Undoable by reflection into a HistoryDescriptor. Restore
 * writes those values back onto the same object and then raises the static OnHistoryEvent for it.
 * UndoManager publishes itself as a static instance in Awake and holds separate undo and redo
 * lists of descriptors.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.History
{
    public class HistoryDescriptor
    {
        public Dictionary<FieldInfo, object> State { get; private set; }
        public Undoable Item { get; private set; }

        public HistoryDescriptor(Undoable item)
        {
            State = new Dictionary<FieldInfo, object>();
            Item = item;

            // Private fields declared in base classes are not returned by this lookup, so they are
            // not captured. Value-type fields are stored as boxed copies, but reference-type
            // fields keep the same object, so later changes inside that object are not
            // snapshotted.
            var fields = item.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var field in fields)
            {
                Add(field, field.GetValue(item));
            }
        }

        private void Add(FieldInfo info, object value)
        {
            if (!State.ContainsKey(info))
            {
                State.Add(info, value);
            }
            else
            {
                State[info] = value;
            }
        }

        public void Restore()
        {
            foreach (var state in State)
            {
                state.Key.SetValue(Item, state.Value);
            }
            // Listeners are notified only after every field has been written back, so handlers see
            // the restored state.
            Item.NotifyUndo();
        }
    }

    public abstract class Undoable
    {
        public delegate void UndoableDel(Undoable item);
        /// <summary>
        /// A single static event is shared by all Undoable instances, and handlers tell items apart
        /// by the argument.
        /// </summary>
        public static event UndoableDel OnHistoryEvent;
        public void NotifyUndo()
        {
            OnHistoryEvent?.Invoke(this);
        }

        public HistoryDescriptor GetState()
        {
            return new HistoryDescriptor(this);
        }
    }

    public class UndoManager : MonoBehaviour
    {
        public static UndoManager I { get; private set; }

        private void Awake()
        {
            // If several managers exist, the one whose Awake runs last becomes the instance.
            I = this;
        }

        List<HistoryDescriptor> undoHistory = new List<HistoryDescriptor>();
        List<HistoryDescriptor> redoHistory = new List<HistoryDescriptor>();

        public void Register(Undoable history)
        {

        }

        public void Undo()
        {

        }

        private void Update()
        {

        }
    }
}
