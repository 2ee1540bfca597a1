using UnityEngine;

/// <summary>
/// Sample behaviour that starts an endless iTween ping-pong rotation; "x" is given in revolutions.
/// </summary>
public class RotateSample : MonoBehaviour
{
	void Start()
	{
		// Flash this object back and forth along the X axis by 1/4 of a revolution (90˚), after a 0.4 second delay.
		iTween.RotateBy(gameObject, iTween.Hash("x",.25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
