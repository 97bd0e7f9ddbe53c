/*
 * Marker attribute for fields and enums, with no data or behavior.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum)]
public class MaskField : Attribute
{
    public MaskField()
    {

    }
}
