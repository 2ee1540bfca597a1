/*
 * Keeps a two-way switch between the body dimension view and the glove dimension view, so only one
 * of them is visible at a time. Each switch sets both private flags and then raises showBody and
 * showHand with the new values, so listeners wired in the editor can show or hide their parts.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Generics.Behaviours;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio {
    public class BodyDimensionsPanelState : MonoBehaviour, IHaveSerializedProperty {
        private bool _isBodyVisible;
        private bool _isHandVisible;
        public bool isBodyVisible {
            get { return _isBodyVisible; }
            set { EnableBodyDimensions(); }
        }

        public bool isHandVisible {
            get { return _isHandVisible; }
            set { EnableGloveDimensions(); }
        }

        public UnityEventBool showBody;
        public UnityEventBool showHand;

        /// <summary>
        /// Every time the component is enabled, the panel goes back to the body view.
        /// </summary>
        private void OnEnable() {
            EnableBodyDimensions();
        }

        /// <summary>
        /// Both events fire on every call, even when nothing changes, so listeners always get the
        /// full pair of values.
        /// </summary>
        public void EnableBodyDimensions() {
            _isHandVisible = false;
            _isBodyVisible = true;
            showBody.Invoke(_isBodyVisible);
            showHand.Invoke(_isHandVisible);
        }

        public void EnableGloveDimensions() {
            _isHandVisible = true;
            _isBodyVisible = false;
            showBody.Invoke(_isBodyVisible);
            showHand.Invoke(_isHandVisible);
        }

        /// <summary>
        /// The exposed property is the component itself.
        /// </summary>
        public object Property {
            get { return this; }
        }

        public void SaveProperty() { }
        GameObject IHaveSerializedProperty.gameObject {
            get { return gameObject; }
        }
    }
}
