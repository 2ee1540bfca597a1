/*
 * ExpandToFitChild variant that reads its expanded state from a BoolVariable. FormerlySerializedAs
 * keeps data saved under the old field name.
 */
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class ExpandToFitChildIfBool : ExpandToFitChild
{
    [FormerlySerializedAs("expanded")] 
    public BoolVariable Expanded;

    protected override bool IsExpanded => Expanded.Value;
}
