/*
 * Defines a marker attribute with no data that may be placed only on fields.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public sealed class InjectAttribute : Attribute
{
    public InjectAttribute() {}
}
