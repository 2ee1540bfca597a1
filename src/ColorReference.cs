/*
 * Serializable Color field holding either an inline constant or a ColorVariable asset.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorReference : VariableReference<Color, ColorVariable>
{
}
