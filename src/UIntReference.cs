/*
 * Serializable uint field holding either an inline constant or a UIntVariable asset.
 */
using System;

[Serializable]
public class UIntReference : VariableReference<uint, UIntVariable>
{
}
