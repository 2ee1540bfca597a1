/*
 * Declares two operations on a JalvorixRemoteInstance: requesting a remote and removing it.
 */
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Input;
using UnityEngine;

namespace Studio.Scripts.Face.Shared
{
    public interface IRemoteCommunication
    {
        void RequestRemote(JalvorixRemoteInstance instance);
        void RemoveRemote(JalvorixRemoteInstance instance);
    }
}
