using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// For handling specific Type Extension
/// </summary>
public static class ITypeExtension
{
	/// <summary>
	/// This methods returns all Inherited-Fields of the given Type even from higher Generic-Levels
	/// </summary>
    public static FieldInfo[] GetFieldsFromInheritanceChain(this Type type, BindingFlags flags)
    {
		// Types without a base type, such as object or an interface, have no chain to walk and get
		// a plain GetFields call.
		if(type.BaseType != null)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			while(type != null)
			{
                FieldInfo[] foundFields = type.GetFields(flags);
                for (int i = 0; i < foundFields.Length; i++)
				{
                    // Inherited public or protected fields also show up on derived levels; they
                    // are skipped here and added when the loop reaches the type that declares
                    // them.
                    if (foundFields[i].DeclaringType != type)
                        continue;
                    // Contains is a linear scan, so collecting is quadratic in the number of
                    // fields.
                    if (!fields.Contains(foundFields[i]))
					{
                        fields.Add(foundFields[i]);
					}
					else // this should not happen in our code!
					{
						if(DebugMaster.LOGS_LEVEL >= 2)
						Debug.LogWarning("Warning: Fieldname "+foundFields[i].Name+" was already found at a higher level within the Inheritance-hierarchy!");
					}
				}
				// Walking upward is what reaches private fields of base classes, which GetFields
				// on a derived type never returns.
				type = type.BaseType;
			}
			// Order is the most derived type's own fields first, then each base level in turn.
			return fields.ToArray();
		}
        return type.GetFields(flags);
    }
    #region Efficiency Methods
    /// <summary>
    /// This Method is only for saving memory. should only be used for very specific cases where efficiency is not cruxial
    /// </summary>
    public static FieldInfo GetFieldFromInheritanceChain(this Type type, string fieldName, BindingFlags flags)
    {
        if (type.BaseType != null)
        {
            while (type != null)
            {
                // The first match wins, so a field on a derived level shadows a base field of the
                // same name.
                FieldInfo field = type.GetField(fieldName, flags);
                if (field != null)
                    return field;
                type = type.BaseType;
            }
        }
        else
            return type.GetField(fieldName, flags);
        // Null when no level of the chain declares the name.
        return null;
    }

    /// <summary>
    /// This methods returns all Inherited-Properties of the given Type
    /// </summary>
    public static PropertyInfo[] GetPropertiesFromInheritanceChain(this Type type, BindingFlags flags)
    {
        if (type.BaseType != null)
        {
            List<PropertyInfo> properties = new List<PropertyInfo>();
            while (type != null)
            {
                PropertyInfo[] foundProps = type.GetProperties(flags);
                for (int i = 0; i < foundProps.Length; i++)
                {
                    // Same rule as for fields: each property is taken only at the level that
                    // declares it.
                    if (foundProps[i].DeclaringType != type)
                        continue;
                    if (!properties.Contains(foundProps[i]))
                    {
                        properties.Add(foundProps[i]);
                    }
                    else // this should not happen in our code!
                    {
                        if (DebugMaster.LOGS_LEVEL >= 2)
                            Debug.LogWarning("Warning: Propertyname " + foundProps[i].Name + " was already found at a higher level within the Inheritance-hierarchy!");
                    }
                }
                type = type.BaseType;
            }
            return properties.ToArray();
        }
        return type.GetProperties(flags);
    }

    /// <summary>
    /// This Method is only for saving memory. should only be used for very specific cases where efficiency is not cruxial
    /// </summary>
    public static PropertyInfo GetPropertyFromInheritanceChain(this Type type, string fieldName, BindingFlags flags)
    {
        if (type.BaseType != null)
        {
            while (type != null)
            {
                // GetProperty throws AmbiguousMatchException if one level has several properties
                // of that name, such as indexers.
                PropertyInfo field = type.GetProperty(fieldName, flags);
                if (field != null)
                    return field;
                type = type.BaseType;
            }
        }
        else
            return type.GetProperty(fieldName, flags);
        return null;
    }
    #endregion
}
