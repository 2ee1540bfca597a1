/*
 * A floating panel registered under the profile-dropdown identity; on start it runs the base panel
 * setup and then records the transform's parent at that moment.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionPropProfileDropdown : FloatingPanel
	{
		private Transform originalParent;
		public override FloatingPanelIdentity Identity => FloatingPanelIdentity.VIRTUAL_PRODUCTION_PROFILE_DROPDOWN_SELECT;

		void Start()
		{
			base.Start();
			originalParent = transform.parent;
		}

		void Update()
		{
		}
	}
}
