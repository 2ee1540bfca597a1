/*
 * Internal extension of IRequest that adds the send and receive steps: bytes to send, checking
 * incoming data against its endpoint, success or failure handling, timeout and multicast group.
 */
using System.Net;
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking {
interface ISuitRequest : IRequest {
    string uuid { get; }
    bool Validate(byte[] data, IPEndPoint point);
    void ProcessSuccess(byte[] data, DateTime time);
    void ProcessFail();
    void Try();
    bool InProcess();
    byte[] GetBytesToSend();
    bool ExpectsResponse { get; }
    byte[] GetState(Jalvorix.Smartsuit.Studio.SmartsuitStudioActor actor, byte[] header);
    string MultiCastGroup { get; }
    float Timeout { get; }
}
}
