/*
 * Event asset that carries an ExportEvent, created from the Studio events menu.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventExport.Asset", menuName = "Studio/Events/Export")]
public class StudioEventExport : StudioEventBaseArgs1<ExportEvent>
{
    
}
