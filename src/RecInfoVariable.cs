/*
 * Creatable asset that holds recording info as a shared variable.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RecInfoVariable.Asset", menuName = "Studio/Variables/Recording", order = 0)]
public class RecInfoVariable : Variable<RecInfo>
{
}
