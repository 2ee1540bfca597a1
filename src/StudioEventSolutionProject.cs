/*
 * Event asset that carries a Solution together with a ProjectFile, created from the Studio events
 * menu.
 */
using NorreNix;
using UnityEngine;

[CreateAssetMenu(fileName = "StudioEventProjectFile.Asset", menuName = "Studio/Events/Project File Event")]
public class StudioEventSolutionProject : StudioEventBaseArgs2<Solution, ProjectFile>
{
    
}
