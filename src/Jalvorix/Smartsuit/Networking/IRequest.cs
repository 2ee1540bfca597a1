/*
 * Request tied to an ISmartsuit actor, exposing its command byte, target IP, retry and outcome
 * state, input and typed response.
 */
using System.Net.Sockets;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking {
public interface IRequest {
    byte GetCommand();

    string GetIp();

    bool CanTryAgain();

    bool Succeeded();

    bool Failed();

    ISmartsuit Actor();

    float DeltaTime { get; }

    T GetResponse<T>();

    object GetInput();
}
}
