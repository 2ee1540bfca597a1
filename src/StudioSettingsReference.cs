/*
 * Serializable reference wrapper for studio settings, backed by StudioSettingsVariable.
 */
using NorreNix;
using System;

[Serializable]
public class StudioSettingsReference : VariableReference<StudioSettings, StudioSettingsVariable>
{
}
