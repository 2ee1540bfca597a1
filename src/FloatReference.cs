/*
 * Serializable float field holding either an inline constant or a FloatVariable asset.
 */
using System;

[Serializable]
public class FloatReference : VariableReference<float, FloatVariable>
{
}
