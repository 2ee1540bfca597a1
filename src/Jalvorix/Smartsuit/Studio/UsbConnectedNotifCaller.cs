/*
 * Raises a notification, one device at a time, for each USB hub device newly seen on a COM port,
 * inviting the user to open the USB interface panel. pendingNotificationComs works as a queue
 * whose first entry is the device being shown. An entry moves to notifiedComs once the panel is
 * opened while the notification shows. Ports that disappear are dropped from both lists with a
 * disconnect sound, so reconnecting the same port notifies again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class UsbConnectedNotifCaller : NotificationAbstract
	{
		public BoolVariable hubProcessing;

		List<string> notifiedComs = new List<string>();
		List<string> pendingNotificationComs = new List<string>();

		bool isShowingNotification = false;

		bool hasPendingNotifications
		{
			get
			{
				return pendingNotificationComs.Count > 0;
			}
		}

		void Start()
		{
			base.Start();
			USBHubManager.onComPortsChanged += USBHubManager_onComPortsChanged;
		}

		void OnDestroy()
		{
			base.OnDestroy();
			USBHubManager.onComPortsChanged -= USBHubManager_onComPortsChanged;
		}

		void USBHubManager_onComPortsChanged(object sender, EventArgs e)
		{
			CheckComs();
		}

		void Update()
		{
			base.Update();
			// While a notification is visible, its spinner follows the head device's processing
			// state, and its text is refreshed only once processing ends.
			if (Notif && ShowNotification())
			{
				Notif.Loading = GetShowingDevice().isProcessing;
				if (!Notif.Loading)
				{
					Notif.Text = GetNotificationMessage();
				}
			}
			// Opening the panel while a notification shows counts as acknowledging the device at
			// the head of the queue, which lets the next pending port show.
			if (isShowingNotification && UsbInterfacePanel.IsVisible())
			{
				isShowingNotification = false;
				var device = GetShowingDevice();
				notifiedComs.Add(device.config.comName);
				pendingNotificationComs.Remove(device.config.comName);
			}
		}

		/// <summary>
		/// Requires a non-empty queue whose head port is still in comToInterfaces; otherwise the
		/// list or dictionary indexer throws.
		/// </summary>
		HubInterface GetShowingDevice()
		{
			return USBHubManager.comToInterfaces[pendingNotificationComs[0]];
		}

		void CheckComs()
		{
			// New ports are queued in the dictionary's enumeration order. Ports already queued or
			// already acknowledged are not queued twice.
			List<HubInterface> connectedDevices = USBHubManager.comToInterfaces.Values.ToListSlow();
			for (int i = 0; i < connectedDevices.Count; i++)
			{
				var device = connectedDevices[i];
				string com = device.config.comName;
				if (
					!notifiedComs.Contains(com)
					&&
					!pendingNotificationComs.Contains(com)
				)
				{
					pendingNotificationComs.Add(com);
				}
			}

			// Remove notified coms if they are no longer connected
			foreach (string com in new List<string>(notifiedComs))
			{
				if (!USBHubManager.comToInterfaces.ContainsKey(com))
				{
					notifiedComs.Remove(com);
					AudioManager.PlayHubDisconnected();
				}
			}

			// Remove pending notifications if they are no longer connected
			foreach (string com in new List<string>(pendingNotificationComs))
			{
				if (!USBHubManager.comToInterfaces.ContainsKey(com))
				{
					pendingNotificationComs.Remove(com);
					AudioManager.PlayHubDisconnected();
				}
			}
		}

		public override bool ShowNotification()
		{
			return hasPendingNotifications && !UsbInterfacePanel.IsVisible();
		}

		string GetNotificationMessage()
		{
			string msg = "";
			var device = GetShowingDevice();
			if (!device.isProcessing)
			{
				if (USBHubManager.instance.IsSmartsuit(device.config.comName))
				{
					msg = "A Smartsuit has been connected to the computer.\nClick here to set it up.";
				}
				else
				{
					msg = "A Smartglove has been connected to the computer.\nClick here to set it up.";
				}
			}
			else
			{
				if (USBHubManager.instance.IsSmartsuit(device.config.comName))
				{
					msg = "Connecting Smartsuit";
				}
				else
				{
					msg = "Connecting Smartglove";
				}
			}
			return msg;
		}

		public override NotificationOptions GetNotificationOptions()
		{
			return new NotificationOptions(GetNotificationMessage(), () =>
			{
				UsbInterfacePanel.I.ShowPanel();
			}
			, true, null, NotificationType.INFO);
		}

		/// <summary>
		/// Cleared once the queue empties or the panel is already open, which mirrors
		/// ShowNotification.
		/// </summary>
		public override bool ClearNotification()
		{
			return !hasPendingNotifications || UsbInterfacePanel.IsVisible();
		}

		protected override void OnShowStart()
		{
			base.OnShowStart();
			// The flag lets Update treat a later panel opening as acknowledging this notification.
			isShowingNotification = true;
			// Play notification sound
			AudioManager.PlayHubConnected();
		}

		protected override void OnShowEnd()
		{
			base.OnShowEnd();
		}
	}

}
