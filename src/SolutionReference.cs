/*
 * Serializable reference wrapper for a solution, backed by SolutionVariable.
 */
using System;
using NorreNix;

[Serializable]
public class SolutionReference : VariableReference<Solution, SolutionVariable>
{
    
}
