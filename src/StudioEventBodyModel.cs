/*
 * Event asset that carries a BodyModel, created from the Studio events menu.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventBodyModel.Asset", menuName = "Studio/Events/Body model")]
public class StudioEventBodyModel : StudioEventBaseArgs1<BodyModel>
{
}
