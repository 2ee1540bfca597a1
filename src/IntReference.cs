/*
 * Serializable int field holding either an inline constant or an IntVariable asset.
 */
using System;

[Serializable]
public class IntReference : VariableReference<int, IntVariable>
{
}
