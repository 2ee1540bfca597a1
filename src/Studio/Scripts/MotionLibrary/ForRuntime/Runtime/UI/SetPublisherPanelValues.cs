/*
 * Fills the banner, name and logo from the shared publisher variable each time the panel is
 * enabled; changes made while it stays enabled are not shown until it is enabled again.
 */
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    public class SetPublisherPanelValues : MonoBehaviour
    {
        [SerializeField] private RawImage _background = default;
        [SerializeField] private TextMeshProUGUI _publisherName = default;
        [SerializeField] private RawImage _logo = default;

        [SerializeField] private PublisherVariable _variable = default;

        private void OnEnable()
        {
            _background.texture = _variable.Value.BannerTexture;
            _publisherName.text = _variable.Value.ShortName;
            _logo.texture = _variable.Value.LogoTexture;
        }
    }
}
