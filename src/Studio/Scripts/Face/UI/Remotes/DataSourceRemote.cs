/*
 * A provider that exposes the RemoteDeviceSource assigned in the Inspector as its source of remote
 * instances.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Face.UI.Remotes
{
    public class DataSourceRemote : DataSourceProvider<JalvorixRemoteInstance>
    {
        [SerializeField] private RemoteDeviceSource _source;

        public override StudioDataSource<JalvorixRemoteInstance> Source => _source;
    }
}
