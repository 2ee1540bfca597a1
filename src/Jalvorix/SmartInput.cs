/*
 * On Start, maps joystick numbers 0 to 7 to KeyCodes for buttons 0 to 19, parsing names such as
 * Joystick3Button5 with ToEnum.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix
{
	public class SmartInput : MonoBehaviour
	{
		public KeyCode keycode;
		private void Start()
		{
			for (int i = 0; i < 8; i++)
			{
				joystickCodes.Add(i, new List<KeyCode>());
				for (int j = 0; j < 20; j++)
				{
					joystickCodes[i].Add(("Joystick" + i + "Button" + j).ToEnum<KeyCode>());
				}
			}
		}

		private Dictionary<int, List<KeyCode>> joystickCodes = new Dictionary<int, List<KeyCode>>();
		private void Update()
		{
		}
	}
}
