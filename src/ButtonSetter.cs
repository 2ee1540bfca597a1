/*
 * Keeps a button's look in step with a VariableSetter, and clicking the button applies the setter.
 * Each LateUpdate, including in edit mode, the setter's IsTrue result picks the image tint and the
 * button's normal color from the paired color fields.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Button))]
public class ButtonSetter : MonoBehaviour
{
    public VariableSetter setter;
    public Image image;

    [Space(20)] public Color buttonNormalColorTrue;
    public Color colorOnTrue;
    [Space(20)] public Color buttonNormalColorFalse;
    public Color colorOnFalse;

    private Button _btn;

    /// <summary>
    /// Fetched on first use and then cached; the truth check on the Unity object also fetches it
    /// again if it was destroyed.
    /// </summary>
    private Button btn
    {
        get
        {
            if (!_btn)
            {
                _btn = this.GetComponentPerformance<Button>();
            }

            return _btn;
        }
    }

    private void Start()
    {
        btn.onClick.AddListener(OnClick);
       
    }

    void LateUpdate()
    {
        // Nothing is recolored unless both the image and the setter are assigned.
        if (image && setter)
        {
            image.color = setter.IsTrue() ? colorOnTrue : colorOnFalse;

            ColorBlock block = btn.colors;
            block.normalColor = setter.IsTrue() ? buttonNormalColorTrue : buttonNormalColorFalse;
            btn.colors = block;
        }
    }
    
    void OnClick()
    {
        setter.SetValue();
    }
}
