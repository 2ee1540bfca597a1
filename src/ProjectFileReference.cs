/*
 * Serializable reference wrapper for a project file, backed by ProjectFileVariable.
 */
using NorreNix;
using System;

[Serializable]
public class ProjectFileReference : VariableReference<ProjectFile, ProjectFileVariable>
{
}
