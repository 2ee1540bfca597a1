/*
 * Base component that finds a T actor in its parents on Awake. While enabled, it receives that
 * actor's frames through OnNewFrame and stores each in currentState, timed by a performance
 * measurement. Subclasses override FrameReceived, LinkEnabled and LinkDisabled. OnlyOne makes
 * enabling one instance disable all others of the same runtime type.
 */
using UnityEngine;
using Studio.Scripts.Definitions.Performance;
namespace Jalvorix.Smartsuit
{
	public class SmartsuitLinked<T> : MonoBehaviour where T:Smartsuit
	{
		protected T actor;

		protected Frame currentState;

		protected virtual bool OnlyOne { get { return false; } }

		protected void Awake()
		{
			actor = this.GetComponentInParentPerformance<T>();
		}

		protected void OnEnable()
		{
			// Without an actor, LinkEnabled still runs but no frames arrive.
			if (actor != null)
			{
				actor.OnNewFrame += InternalFrameReceived;
			}

			LinkEnabled();

			if (OnlyOne)
			{
				foreach (Object comp in FindObjectsOfType(this.GetType()))
				{
					if (comp != this)
					{
						var script = comp as SmartsuitLinked<T>;
						if (script != null)
						{
							script.enabled = false;
						}
					}
				}
			}
		}

		protected void OnDisable()
		{
			if (actor != null)
			{
				actor.OnNewFrame -= InternalFrameReceived;
			}

			LinkDisabled();
		}

		void InternalFrameReceived(ref Frame hub)
		{
			string receiveMeasurement = Performance.StartMeasurement("SmartsuitLinked.FrameReceived");

			FrameReceived(ref hub);

			Performance.StopMeasurement(receiveMeasurement);
		}

		public virtual void FrameReceived(ref Frame hub)
		{
			currentState = hub;
		}

		public virtual void LinkEnabled() { }

		public virtual void LinkDisabled() { }
	}
}
