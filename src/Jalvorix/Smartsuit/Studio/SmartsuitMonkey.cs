/*
 * Each frame after animation, advances a Monkey built in Start from the actor's transform.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[RequireComponent(typeof(SmartsuitStudioActor))]
	public class SmartsuitMonkey : SmartsuitLinked<SmartsuitStudioActor>
	{
		Monkey monkey;
		void Start()
		{
			Debug.Log(actor.name);
			monkey = new Monkey(actor.transform);
		}


		void LateUpdate()
		{
			monkey.Update();
		}

	}

}
