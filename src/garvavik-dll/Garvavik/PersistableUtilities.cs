/*
 * Extension methods let reflection code read a member's value, write it and get its declared type
 * in the same way whether the member is a field or a property, returning null for any other member
 * kind.
 */
using System;
using System.Reflection;

// Some extra methods to extend system classes                    

/// <summary>
/// Provides extra methods for MemberInfo system class.
/// </summary>
public static class IMemberInfoExtension
{
    public static object GetValue(this MemberInfo member, object from)
    {
        if (from == null)
            return null;

        if (member is FieldInfo)
            return (member as FieldInfo).GetValue(from);

        if (member is PropertyInfo)
            return (member as PropertyInfo).GetValue(from, null);

        return null;
    }

    /// <summary>
    /// Field writes are not caught, so their exceptions reach the caller; a failed property write
    /// is appended to ErrorLog as message plus stack trace and a newline, and the method then
    /// returns normally.
    /// </summary>
    public static void SetValue(this MemberInfo member, object to, object value, ref string ErrorLog)
    {
        if (to == null)
            return;

        if (member is FieldInfo)
            (member as FieldInfo).SetValue(to, value);
        else if (member is PropertyInfo)
        {
            try
            {
                (member as PropertyInfo).SetValue(to, value, null);
            }
            catch (System.Exception ex)
            {
                ErrorLog += ex.Message + ex.StackTrace + "\n";
                return;
            }
        }
    }

    public static Type GetFieldPropertyType(this MemberInfo member)
    {
        if (member is FieldInfo)
            return (member as FieldInfo).FieldType;

        if (member is PropertyInfo)
            return (member as PropertyInfo).PropertyType;

        return null;
    }
}
