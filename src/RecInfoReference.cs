/*
 * Serializable reference wrapper for recording info, backed by RecInfoVariable.
 */
using System;

[Serializable]
public class RecInfoReference : VariableReference<RecInfo, RecInfoVariable>
{
    
}
