using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;

namespace Studio.Scripts.Face.Input
{
    /// <summary>
    /// Starts and stops a networked face's tracking through its remote, the one listed at the face's
    /// address: tracking starts with the remote's request and stops with its cancel.
    /// </summary>
    public class NetworkedFaceFunctionProvider : IFaceFunctionProvider
    {
        private readonly IRemoteCommunication _communication;
        private readonly RemoteDeviceSource _remotes;
        private readonly NetworkedFace _face;

        public NetworkedFaceFunctionProvider(IRemoteCommunication communication, RemoteDeviceSource remotes, NetworkedFace face)
        {
            _communication = communication;
            _remotes = remotes;
            _face = face;
        }

        public void StartTracking()
        {
            if (_remotes.GetByIP(_face.ipAddress) is JalvorixRemoteInstance remote)
                _communication.RequestRemote(remote);
        }

        public void StopTracking()
        {
            if (_remotes.GetByIP(_face.ipAddress) is JalvorixRemoteInstance remote)
                _communication.RemoveRemote(remote);
        }
    }
}
