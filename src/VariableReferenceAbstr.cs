/*
 * Serializable abstract base class that has no members of its own.
 */
using System;

[Serializable]
public abstract class VariableReferenceAbstr
{
    
}
