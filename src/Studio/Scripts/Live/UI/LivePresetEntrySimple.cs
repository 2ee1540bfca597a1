/*
 * A preset entry that exposes itself as its property and does nothing on save.
 */
using Studio.Scripts.Definitions;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetEntrySimple : LivePresetEntryBase, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty() { }
    }
}
