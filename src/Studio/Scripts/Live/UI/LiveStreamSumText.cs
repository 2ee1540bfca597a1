/*
 * Rebuilds a status string in every LateUpdate from the standard and enterprise bin sources. If
 * any bin in either source is streaming, the text starts with a green rich-text "On" label. It
 * then appends each streaming bin's name followed by its active presets. Otherwise the text is a
 * plain "Off" message. The component exposes itself as a property so Text can be bound elsewhere.
 */
using System.Text;
using Studio.Scripts.Definitions;
using Studio.Scripts.Live.Preset;
using UnityEngine;

namespace Studio.Scripts.Live.UI
{
    public class LiveStreamSumText : MonoBehaviour, IHaveSerializedProperty
    {
        [SerializeField] private LivePresetBinDataSource _standardPresets;
        [SerializeField] private LivePresetBinDataSource _enterprisePresets;
        public string Text { get; private set; }

        public void LateUpdate()
        {
            if (Streaming())
            {
                // The color tag is rich-text markup, so the label renders green only where the
                // display interprets such tags.
                var b = new StringBuilder("<color=#2CCB87>Live streaming On</color>");
                AppendBins(_standardPresets, b);
                AppendBins(_enterprisePresets, b);
                Text = b.ToString();
            }
            else
            {
                Text = "Live streaming Off";
            }
        }

        private static void AppendBins(LivePresetBinDataSource bins, StringBuilder builder)
        {
            bins.DataList.WhereAndAct(b => b.Streaming, b => AppendBin(b, builder));
        } 
        
        private static void AppendBin(LivePresetBin bin, StringBuilder builder)
        {
            // Each bin appends " to Name", then " description," for each active preset.
            builder.Append(" to ").Append(bin.Name);
            foreach (var preset in bin.PresetSource.DataList)
            {
                if (preset.On)
                {
                    builder.Append(" ").Append(preset.Description()).Append(",");
                }
            }
            // Removes the trailing comma after the last active preset so a period can replace it.
            // For example, " to A p1, p2," becomes " to A p1, p2.".
            builder.Length--;
            builder.Append(".");
        }

        private bool Streaming()
        {
            return SourceStreaming(_standardPresets) || SourceStreaming(_enterprisePresets);
        }

        private static bool SourceStreaming(LivePresetBinDataSource source)
        {
            // This is true when at least one bin in the source reports Streaming.
            return source.DataList.FirstOrDefault(p => p.Streaming) != null; 
        }

        public object Property => this;

        public void SaveProperty()
        {
        }
    }
}
