// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI, TextMeshPro and TMP_FontAsset: keep their text and style values; draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected bool m_autoSizeTextContainer;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public virtual bool autoSizeTextContainer
        {
            get { return m_autoSizeTextContainer; }
            set { m_autoSizeTextContainer = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary>
        /// Empty here; in TextMesh Pro it regenerates the text mesh and text info at once.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
