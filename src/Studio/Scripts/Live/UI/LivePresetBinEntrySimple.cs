/*
 * A bin entry that exposes itself as its property and whose SaveProperty does nothing.
 */
using Studio.Scripts.Definitions;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetBinEntrySimple : LivePresetBinEntryBase, IHaveSerializedProperty
    {
        public object Property => this;

        public void SaveProperty() { }
    }
}
