/*
 * Editor-only virtual suit that pushes its serialized Frame to SmartsuitReceiver.I every Update,
 * with a fresh SuitDataState, from a loopback endpoint. This lets the receive pipeline run without
 * hardware. Outside the editor, Start disables the component and destroys its GameObject.
 */
using System.Net;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking.Studio
{
    public class VirtualSmartSuit : MonoBehaviour
    {
        [Header("Editor only dummy smart suit")]
        public SmartsuitReceiver receiver;

        [SerializeField] public Frame hub;
        
        void Start()
        {
            if (!Application.isEditor)
            {
                enabled = false;
                Destroy(gameObject);
            }

            hub.ipAddress = IPAddress.Parse("127.0.0.1");
        }

        void Update()
        {
            var time = Time.time;
            SuitDataState state = new SuitDataState();
            
            SmartsuitReceiver.I.HandleData(hub, new IPEndPoint(IPAddress.Loopback, 0), state);
        }
    }
}
