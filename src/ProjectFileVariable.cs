/*
 * Creatable asset that holds a ProjectFile as a shared variable.
 */
using NorreNix;
using UnityEngine;

[CreateAssetMenu(fileName = "ProjectFileVariable.Asset", menuName = "Studio/Variables/Project File", order = 0)]
public class ProjectFileVariable : Variable<ProjectFile>
{

}
