/*
 * Styles a UI Toggle as a switch. Colours follow isOn, and the thumb slides between 0 and the
 * slider width, tweened with iTween in play mode and snapped in the editor. A change of isOn runs
 * the enable or disable generic actions and UnityEvents, then calls OnChange with State, where 0
 * means on and 1 off. previousState holds the last drawn state, so Update starts a tween only on a
 * change.
 */
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio.UI
{
	[ExecuteInEditMode()]
	[RequireComponent(typeof(Toggle))]
	public class StudioToggle : MonoBehaviour, ITestable, IInputIntState
	{
		Toggle _toggle;

		public Color foregroundOn;
		public Color foregroundOff;
		public Color backgroundOn;
		public Color backgroundOff;
		public Image foreground;
		public GameObject thumb;

		public Image background;
		public RectTransform slider;
		public iTween.EaseType scaleEastType;
		public float easeTime = 0.2f;

		[Header("Generic actions")]
		public GenericAction[] onEnableGenericHandlers;
		public GenericAction[] onDisableGenericHandlers;
		
		[Header("Reference Actions")]
		public UnityEvent onEnableHandlers;
		public UnityEvent onDisableHandlers;

		/// <summary>
		/// Compared with isOn each frame. It must be updated after every redraw, or the same tween
		/// is started again.
		/// </summary>
		bool previousState = false;

		public ToggleEvent OnChange;

		public Toggle Toggle
		{
			get
			{
				if (!_toggle)
				{
					_toggle = this.GetComponentPerformance<Toggle>();
				}

				return _toggle;
			}
		}

		/// <summary>
		/// Sets isOn with this component's listener detached, so its handlers and OnChange do not
		/// run. Listeners added directly to Toggle.onValueChanged still fire.
		/// </summary>
		public int SilentState
		{
			get
			{
				if (Toggle.isOn)
				{
					return 0;
				}
				return 1;
			}
			set
			{
				Toggle.onValueChanged.RemoveListener(OnToggleChanged);
				Toggle.isOn = (value == 0);
				Toggle.onValueChanged.AddListener(OnToggleChanged);
			}
		}

		public ToggleEvent OnValueChangedEvent
		{
			get
			{
				return OnChange;
			}
		}

		/// <summary>
		/// Setting State goes through isOn with the listener attached, so the handlers and OnChange
		/// fire when the value actually changes.
		/// </summary>
		public int State
		{
			get
			{
				if (Toggle.isOn)
				{
					return 0;
				}

				return 1;
			}
			set
			{
				Toggle.isOn = value == 0;
			}
		}

		void Start()
		{
			Toggle.onValueChanged.AddListener(OnToggleChanged);
			
			// The thumb is taken from the first child's first child, which replaces any inspector
			// value, so the prefab must keep that hierarchy.
			thumb = transform.GetChild(0).GetChild(0).gameObject;
			SilentUpdate();
		}

		/// <summary>
		/// Snaps colours and position to the current isOn without tweening, then syncs
		/// previousState so Update does not animate a state already shown.
		/// </summary>
		public void SilentUpdate()
		{
			if (foreground)
			{
				foreground.color = Toggle.isOn ? foregroundOn : foregroundOff;
			}

			if (background)
			{
				background.color = Toggle.isOn ? backgroundOn : backgroundOff;
			}

			if (slider)
			{
				foreground.transform.localPosition = Toggle.isOn ? new Vector2(slider.rect.width, 0.0f) : Vector2.zero;
			}

			previousState = Toggle.isOn;
		}
		void OnToggleChanged(bool val)
		{
			if (val)
			{
				foreach (var genericHandler in onEnableGenericHandlers)
				{
					genericHandler.Execute();
				}
			
				onEnableHandlers.Invoke();
				// OnChange receives State, which is 0 after switching on and 1 after switching
				// off.
				OnChange.Invoke(State);
			}
			else
			{
				foreach (var genericHandler in onDisableGenericHandlers)
				{
					genericHandler.Execute();
				}
				
				onDisableHandlers.Invoke();
				OnChange.Invoke(State);
			}
		}

		void Update()
		{
			if (foreground)
			{
				foreground.color = Toggle.isOn ? foregroundOn : foregroundOff;
			}

			if (background)
			{
				background.color = Toggle.isOn ? backgroundOn : backgroundOff;
			}

			if (slider && foreground)
			{
				// In play mode only a transition tweens. Going from off to on moves the thumb to x
				// equal to the slider width over easeTime seconds.
				if (Application.isPlaying)
				{
					if (Toggle.isOn && !previousState)
					{
					    iTween.MoveTo(thumb, iTween.Hash("x", slider.rect.width, "islocal", true, "time", easeTime, "easeType", scaleEastType));
					}
					else if (!Toggle.isOn && previousState)
					{
					    iTween.MoveTo(thumb, iTween.Hash("x", Vector2.zero.x, "islocal", true, "time", easeTime, "easeType", scaleEastType));
					}
                    
					previousState = Toggle.isOn;

				}
				else
				{
					// In edit mode, which ExecuteInEditMode enables, the position is snapped every
					// frame so the inspector shows the final layout.
					foreground.transform.localPosition = Toggle.isOn ? new Vector2(slider.rect.width, 0.0f) : Vector2.zero;
				}
			}
		}

		/// <summary>
		/// Snaps the thumb's x to match isOn, keeps its y and z, and uses no tween.
		/// </summary>
		[ContextMenu("ForceUIState")]
		public void ForceUIState()
		{
			if (Toggle.isOn)
			{
				thumb.transform.localPosition = new Vector3(slider.rect.width, thumb.transform.localPosition.y, thumb.transform.localPosition.z);
			}
			else
			{
				thumb.transform.localPosition = new Vector3(0, thumb.transform.localPosition.y, thumb.transform.localPosition.z);
			}
		}
		
		/// <summary>
		/// Passes only if every enable and disable action passes its own test, and stops at the
		/// first failure.
		/// </summary>
		public bool UnityTest()
		{
			foreach (var genericAction in onEnableGenericHandlers)
			{
				if (!genericAction.UnityTest())
				{
					return false;
				}
			}
			
			foreach (var genericAction in onDisableGenericHandlers)
			{
				if (!genericAction.UnityTest())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Collects debug text from every enable action, but only from disable actions that fail
		/// their test.
		/// </summary>
		public string DebugUnityTest()
		{
			string result = "";
			foreach (var genericAction in onEnableGenericHandlers)
			{
				result += genericAction.DebugUnityTest();
			}
			
			foreach (var genericAction in onDisableGenericHandlers)
			{
				if (!genericAction.UnityTest())
				{
					result += genericAction.DebugUnityTest();
				}
			}

			return result;
		}
	}
}
