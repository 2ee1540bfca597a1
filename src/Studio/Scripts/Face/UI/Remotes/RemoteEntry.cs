/*
 * Row for one remote device, with connect, disconnect and connecting buttons and click handlers
 * that pass the remote to the scene's JalvorixFaceNetworkInput.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Face.Input;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Studio.Scripts.Face.UI.Remotes
{
    public class RemoteEntry : DataViewEntry<JalvorixRemoteInstance>, IHaveSerializedProperty
    {
        public Button connectButton;
        public Button disconnectButton;
        public Button connectingButton;


        /// <summary>
        /// The remote itself is exposed as the serialized property, and SaveProperty does nothing.
        /// </summary>
        public object Property => Value;

        public void SaveProperty()
        {
        }

        protected override void LateUpdatePerformance()
        {
            // Exactly one button shows: disconnect when connected, connecting while a connection
            // is pending, and connect otherwise.
            connectButton.gameObject.SetActive(!Value.ConnectedToThisComputer && !Value.ConnectingToThisComputer);
            disconnectButton.gameObject.SetActive(Value.ConnectedToThisComputer);
            connectingButton.gameObject.SetActive(!Value.ConnectedToThisComputer && Value.ConnectingToThisComputer);
        }

        public void RequestRemote()
        {
            // Looks up the network input on every click, so one JalvorixFaceNetworkInput must
            // exist in the scene.
            FindObjectOfType<JalvorixFaceNetworkInput>().RequestRemote(Value);
        }

        public void RemoveRemote()
        {
            FindObjectOfType<JalvorixFaceNetworkInput>().RemoveRemote(Value);
        }
    }
}
