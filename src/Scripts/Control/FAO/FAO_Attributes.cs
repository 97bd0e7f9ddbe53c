/*
 * Two empty marker attributes, Editable and Transferable, allowed on any code element.
 */
using System;

[AttributeUsage(AttributeTargets.All)]
public class Editable : Attribute
{
    public Editable()
    {
        
    }
}
[AttributeUsage(AttributeTargets.All)]
public class Transferable : Attribute
{
    public Transferable()
    {
        
    }
}
