/*
 * Serializable reference wrapper for a network configuration query, backed by
 * NetworkConfigVariable.
 */
using System;
using Jalvorix.Smartsuit.Usb;

[Serializable]
public class NetworkConfigReference : VariableReference<QueryWriteNetwork, NetworkConfigVariable>
{

}
