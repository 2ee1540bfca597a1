/*
 * Serializable string field holding either an inline constant or a StringVariable asset.
 */
using System;

[Serializable]
public class StringReference : VariableReference<string, StringVariable>
{
}
