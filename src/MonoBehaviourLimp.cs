/*
 * Hosts an array of IKLimp solvers. Each one is initiated once in Start and then solved every
 * frame in Update, in array order.
 */
using IKLimp = Jalvorix.MotionLibrary.IKLimp;
using Jalvorix;
using UnityEngine;
using Newtonsoft.Json;
using Jalvorix.Smartsuit;
using Jalvorix.UI;
using UnityEngine.UI;
using Jalvorix.MotionLibrary;

public class MonoBehaviourLimp : MonoBehaviour
{
	public IKLimp[] InverseKinematicLimps;
	private void Start()
	{
		foreach (var limp in InverseKinematicLimps)
		{
			limp.Initiate();
		}
	}

	private void Update()
	{
		foreach (var limp in InverseKinematicLimps)
		{
			limp.Solve();
		}
	}
}
