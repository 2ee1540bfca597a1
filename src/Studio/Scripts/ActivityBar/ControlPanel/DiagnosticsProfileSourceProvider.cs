/*
 * Scene component that exposes the diagnostics profile asset as its source. It wires the asset's
 * event subscriptions in Awake, builds the first profile set in Start, and empties the asset on
 * destroy so its profiles do not outlive the scene.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class DiagnosticsProfileSourceProvider : DataSourceProvider<DiagnosticsProfile>
    {
        [SerializeField] private DiagnosticsProfileDataSource diagnosticsProfileDataSource;

        public override StudioDataSource<DiagnosticsProfile> Source => diagnosticsProfileDataSource;

        private void Awake()
        {
            diagnosticsProfileDataSource.Init();
        }

        private void Start()
        {
            diagnosticsProfileDataSource.UpdateSource();
        }

        private void OnDestroy()
        {
            Source.Clear();
        }
    }
}
