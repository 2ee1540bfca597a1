/*
 * Serializable reference wrapper for hub UUID data, backed by a HubIdsVariable.
 */
using System;
using Jalvorix.Smartsuit.Usb;

[Serializable]
public class HubIdsReference : VariableReference<HubConfiguration.UUIDData, HubIdsVariable>
{
}
