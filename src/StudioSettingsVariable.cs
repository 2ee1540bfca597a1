/*
 * Creatable asset that holds StudioSettings as a shared variable.
 */
using NorreNix;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioSettingsVariable.Asset", menuName = "Studio/Variables/Studio settings", order = 0)]
public class StudioSettingsVariable: Variable<StudioSettings>
{
}
