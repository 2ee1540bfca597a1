/*
 * A button flips a password field between plain text and masked input and swaps the icon to match.
 * While the field is empty, the button is disabled and hidden. When text appears, it comes back
 * with the text masked.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Image), typeof(Button))]
public class TogglePasswordVisibleBehaviour : MonoBehaviour
{
    public InputField inputField;
    public Sprite revealSprite;
    public Sprite hideSprite;
    bool active = true;
    Button button;
    Image image;
    bool visible;

    void Start()
    {
        button = this.GetComponentPerformance<Button>();
        image = this.GetComponentPerformance<Image>();
        button.onClick.AddListener(FlipVisibility);
    }

    void FlipVisibility()
    {
        SetVisibility(!visible);
    }

    void SetVisibility(bool val)
    {
        visible = val;
        image.sprite = (visible) ? hideSprite : revealSprite;
        inputField.contentType = (visible) ? InputField.ContentType.Standard : InputField.ContentType.Password;
        inputField.ForceLabelUpdate();
    }

    void LateUpdate()
    {
        // Runs only when the state changes. For example, active=true with an empty field disables
        // the button and shows the field as Standard; active=false with text re-enables it and
        // masks the text. A missing field counts as empty.
        if (active != string.IsNullOrEmpty(inputField?.text))
            return;
        active = !active;
        button.interactable = active;
        image.enabled = active;
        SetVisibility(!active);
    }
}
