/*
 * Data-free marker attribute for fields; it may be applied more than once and is inherited.
 */
using System;
using UnityEngine;

[AttributeUsage(
	validOn: AttributeTargets.Field,
	Inherited = true,
	AllowMultiple = true)]
public class StudioSerializable : Attribute
{
}
