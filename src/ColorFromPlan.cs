/*
 * Each frame tints the Image with the color for the license's primary plan, or with
 * Colors.Plan.Unknown while no license value is set.
 */
using Jalvorix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[RequireComponent(typeof(Image))]
public class ColorFromPlan : MonoBehaviour
{
	public LicenseVariable license;

	private Image img;


    void Start()
    {
	    img = this.GetComponentPerformance<Image>();
    }

    void LateUpdate()
    {
	    img.color = license.Value != null ? Colors.Plan.ToColor(license.Value.PrimaryPlan) : Colors.Plan.Unknown;
	    
    }
}
