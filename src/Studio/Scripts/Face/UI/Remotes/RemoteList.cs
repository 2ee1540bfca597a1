/*
 * Lists remotes from DataSourceRemote, accepting only those whose ConnectedToThisComputer matches
 * the serialized _connected flag. This lets one instance show connected remotes and another show
 * the rest.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Face.Shared;
using UnityEngine;

namespace Studio.Scripts.Face.UI.Remotes
{
    public class RemoteList : ExternalDataSourceInstancer<JalvorixRemoteInstance, JalvorixRemoteInstance, RemoteEntry,
        DataSourceRemote>
    {
        [SerializeField] private bool _connected;

        protected override bool AcceptEntry(JalvorixRemoteInstance value)
        {
            return _connected == value.ConnectedToThisComputer;
        }
    }
}
