/*
 * Answers suit command packets as if it were a suit, using the state of a studio actor. Start
 * indexes the concrete ISuitRequest types in the loaded assemblies by their command byte, keeping
 * the first type found for each byte, then switches the receiver on or off from _forward. Each
 * received packet goes to FindAnswer, which builds a reply from the first live or playback actor.
 * ProcessCommand then sends that reply from a coroutine to the sender's address on sendPortNumber.
 * _forward is both the switch that ResetState reads and a value that coroutine sets while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// This class simulates the SuitCommand protocol by answering requests with the state of an actor.
    /// </summary>
    class SmartsuitCommandSimulator : Jalvorix.Smartsuit3.dev.scripts.Shared.UDPReceiver
    {
        /// <summary>
        /// Start subscribes OnForwardChange to its OnChange event, so changing it goes back through
        /// ResetState.
        /// </summary>
        [SerializeField] private BoolVariable _forward;

        /// <summary>
        /// Holds every concrete type found in Start, including types whose command byte was already
        /// claimed in commandToHandler.
        /// </summary>
        List<Type> requestTypes = new List<Type>();

        /// <summary>
        /// Maps a command byte to the request type that answers it; a fresh instance is created for
        /// each packet, so no request state carries over between packets.
        /// </summary>
        Dictionary<byte, Type> commandToHandler = new Dictionary<byte, Type>();

        /// <summary>
        /// Replies go to this port on the sender's address, whatever port the request came from.
        /// </summary>
        public int sendPortNumber = 5000;

        void Start()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    // Activator can't create abstract types, so they are skipped.
                    if (type.IsAbstract) continue;
                    if (type.GetInterfaces().Contains(typeof(ISuitRequest)))
                    {
                        requestTypes.Add(type);
                        // Each type needs a parameterless constructor here; the instance is built
                        // only to read its command byte, and a later type reporting the same byte
                        // is ignored.
                        ISuitRequest request = (ISuitRequest)Activator.CreateInstance(type);
                        if (!commandToHandler.ContainsKey(request.GetCommand()))
                        {
                            commandToHandler.Add(request.GetCommand(), type);
                        }

                    }
                }
            }

            // ResetState runs before the listener is added, so the starting value of _forward
            // decides the initial receiver state without needing a change event.
            ResetState();
            _forward.OnChange.AddListener(OnForwardChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _forward.OnChange.RemoveListener(OnForwardChange);
        }

        private void OnForwardChange(bool fwd)
        {
            ResetState();
        }

        private void ResetState()
        {
            // autoStart is raised only for the duration of base.OnEnable and lowered right after,
            // so it affects that one call alone.
            if (_forward.Value)
            {
                autoStart = true;
                base.OnEnable();
                autoStart = false;
            }
            else
            {
                base.OnDisable();
            }

        }

        public override void OnDataReceived(byte[] data, IPEndPoint endPoint)
        {
            // Builds a dash-separated list of the byte values; for bytes 1, 2, 3 the trailing dash
            // is trimmed to leave "1-2-3".
            StringBuilder sb = new StringBuilder();
            foreach (var b in data)
            {
                sb.Append(b).Append("-");
            }

            if (sb.Length > 0)
            {
                sb.Length--;
            }

            byte[] response = FindAnswer(data);
            ProcessCommand(data, response, endPoint);
        }

        public byte[] FindAnswer(byte[] data)
        {
            // The first four bytes are echoed back as the reply header; data must hold at least
            // four bytes or the index and the copy throw. In the layout SuitRequest builds (two
            // address bytes, then the command twice), index 3 is the second copy of the command.
            byte[] header = new byte[4];
            byte command = data[3];
            Buffer.BlockCopy(data, 0, header, 0, header.Length);
            Debug.Log("Looking for " + command);
            ISuitRequest request = GetRelevantRequest(command);
            if (request != null)
            {
                Debug.Log("Found : " + request.GetType().Name);
                SmartsuitStudioActor actor = GetActor();
                return request.GetState(actor, header);
            }
            // An unknown command gets only the four-byte header back.
            Debug.Log("Nothing found, returning generic");
            return header;
        }

        private ISuitRequest GetRelevantRequest(byte command)
        {
            if (commandToHandler.ContainsKey(command))
            {
                return (ISuitRequest)Activator.CreateInstance(commandToHandler[command]);
            }
            return null;
        }

        /// <summary>
        /// Prefers the first live actor and falls back to the first playback actor; with both lists
        /// empty it throws, and the exception leaves FindAnswer or the coroutine that called it.
        /// </summary>
        SmartsuitStudioActor GetActor()
        {
            if (ActorsManager.I.liveActors.Count > 0)
            {
                return ActorsManager.I.liveActors[0];
            }

            if (ActorsManager.I.playbackActors.Count > 0)
            {
                return ActorsManager.I.playbackActors[0];
            }

            throw new UnityException("No available actor");
        }

        void ProcessCommand(byte[] request, byte[] response, IPEndPoint endPoint)
        {
            StartCoroutine(ProcessCommandEnum(request, response, endPoint));
        }

        IEnumerator ProcessCommandEnum(byte[] request, byte[] response, IPEndPoint endPoint)
        {
            // For command byte 0x60, the last T-pose frame is forwarded once per frame for about
            // 0.3 seconds before the reply goes out; at 60 frames per second that is about 18
            // forwards.
            if (request[3] == 0x60)
            {
                SmartsuitStudioActor actor = GetActor();
                byte[] position = actor.TPoseFrames.Last().frame;
                // _forward is the variable whose OnChange calls ResetState, so these assignments
                // can move the receiver between its enabled and disabled states.
                _forward.Value = false;
                float curTime = 0.3f;
                while (curTime > 0)
                {
                    curTime -= Time.deltaTime;
                    _forward.Value = true;
                    FindObjectOfType<SmartsuitUDPForward>().ForwardCustomData(position);
                    _forward.Value = true;
                    yield return null;
                }

                _forward.Value = true;
                // The reply goes to the request's address but on sendPortNumber (5000 by default),
                // not on the port the request came from.
                SendData(response, new IPEndPoint(endPoint.Address, sendPortNumber));
                _forward.Value = false;
                // After the reply, _forward stays false for one second and is then set back to
                // true.
                yield return new WaitForSeconds(1.0f);
                _forward.Value = true;

            }
            else
            {
                SendData(response, new IPEndPoint(endPoint.Address, sendPortNumber));
            }
        }

    }
}
