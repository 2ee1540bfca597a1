/*
 * Serializable bool field holding either an inline constant or a BoolVariable asset.
 */
using System;

[Serializable]
public class BoolReference : VariableReference<bool, BoolVariable>
{
}
