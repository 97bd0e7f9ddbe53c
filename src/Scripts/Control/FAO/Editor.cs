using System;

[AttributeUsage(AttributeTargets.Field)]
public class MaskField : Attribute
{
    public MaskField()
    {

    }
}
