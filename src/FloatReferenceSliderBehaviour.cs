/*
 * Drives a Slider from a FloatReference every frame, in edit mode too. It only reads the value and
 * never writes slider changes back.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
[ExecuteInEditMode]
public class FloatReferenceSliderBehaviour : MonoBehaviour
{
	public FloatReference floatReference;

    public Slider slider;
	void Start()
	{
		slider = this.GetComponentPerformance<Slider>();
	}

	void Update()
	{
		slider.value = floatReference.Value;
	}
}
