using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using UnityEngine;

using JalteVex.Garvavik;

/// <summary>
/// Helper Class for PERSISTENCE
/// </summary>
public static class PersistenceHelper
{
	#region Special Converting
	/// <summary>
	/// Converts a given string into a base64 string
	/// </summary>
	public static string ToBase64(string inputText)
	{
		// Null input throws here; UTF8 is used on both sides so FromBase64 returns the exact text.
		byte[] bytes = Encoding.UTF8.GetBytes(inputText);
		return Convert.ToBase64String(bytes);
	}
	
	/// <summary>
	/// Converts a given base64 encoded string into a textstring
	/// </summary>
	public static string FromBase64(string encodedText)
	{
		// Throws FormatException if the text is not valid base64.
		byte[] bytes = Convert.FromBase64String(encodedText);
		return Encoding.UTF8.GetString(bytes);
	}
    #endregion

    #region Cryptic Savers methods
    /// <summary>
    /// Concatenates an array of strings to a string using the valueSeparator of the PersistEnvironment class
    /// </summary>
    public static string ConcatenateValues(string[] values)
    {
        // Null and empty arrays both give an empty string, as does a single empty value.
        if (values == null || values.Length == 0)
        {
            return string.Empty;
        }
        else if (values.Length > 1)
        {
            // Example: {"a","b","c"} gives "a", separator, "b", separator, "c"; no separator at
            // the start or end.
            StringBuilder bob = new StringBuilder();
            bob.Append(values[0]);

            for (int i = 1; i < values.Length; i++)
            {
                bob.Append(PersistEnvironment.valueSeparator);
                bob.Append(values[i]);
            }

            return bob.ToString();
        }
        return values[0]; // if this a single valued string, return only the value itself!
    }

    /// <summary>
    /// Separates a given string into multiple values/strings, using the valueSeparator of the PersistEnvironment class
    /// </summary>
    public static string[] SeparateValues(string value)
    {
        // An empty string gives null, not an empty array, so callers must check for null.
        if (value == null || value == string.Empty)
        {
            return null;
        }

        // StringSplitOptions.None keeps empty entries, so empty values survive the round trip; a
        // value that itself contains the separator comes back as extra entries.
        return value.Split(new string[] { PersistEnvironment.valueSeparator }, StringSplitOptions.None);
    }
	
	/// <summary>
    /// Expects a Concatenated string of IDS, seperated by the PersistEnvironment.valueSeparator
    /// Returns the int array of all IDS in the string
    /// </summary>
    public static int[] ParseIDS(string stringValue)
    {
        // Null or empty input gives null rather than an empty array.
        if (stringValue == null || stringValue == string.Empty)
        {
            // should not happen
            if(DebugMaster.LOGS_LEVEL >= 1)
            Debug.LogError("ParseIDS Error: " + stringValue);
            return null;
        }

        // parse all IDS into an int-array
        string[] descIDS = SeparateValues(stringValue);
        int length = descIDS.Length;
        int[] ids = new int[length];
        // Fills from the last index down to 0. int.Parse throws on an empty, non-numeric or
        // out-of-range entry, and nothing here catches it.
        while (--length > -1)
        {
            ids[length] = int.Parse(descIDS[length]);
        }

        return ids;
    }

    /// <summary>
    /// Returns the UnixTimeStamp as a double
    /// </summary>
    public static double GetUnixTimeStamp()
    {
        // The epoch has Kind Unspecified, but subtraction ignores Kind, so this is fractional
        // seconds since 1970 UTC.
        return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
    }
    #endregion
	
	#region Serializers, Save, Load, "IO" etc.
	/// <summary>
	/// Checks Application.persistentDataPath directory for the given file
	/// </summary>
	public static bool CheckPersistentDataPath(string fileName)
	{
		// The path is joined with "/", so fileName may include a subfolder relative to
		// persistentDataPath.
		return File.Exists(Application.persistentDataPath + "/" + fileName);
	}

    /// <summary>
    /// Saves the given object with the given fileName to Application.persistentDataPath
    /// </summary>
    public static bool SaveToPersistentDataPath(string fileName, object saveData)
    {
        try
        {
            string fullFilePath = Application.persistentDataPath + "/" + fileName;
            // A null saveData throws here and is reported as false.
            Type objType = saveData.GetType();
            // Only an exact string or byte[] is written.
            if (objType == typeof(string))
            {
                string dataText = (string)saveData;
                // WriteAllText replaces any existing file and writes UTF-8.
                File.WriteAllText(fullFilePath, dataText);
            }
            else if (objType == typeof(byte[]))
            {
                
                byte[] data = (byte[])saveData;
                File.WriteAllBytes(fullFilePath, data);
            }

            return true;
        }
        catch (Exception ex)
        {
            // Errors are logged and reported through the return value instead of being thrown.
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError(ex.Message + ex.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Loads the given fileName from Application.persistentDataPath
    /// 
    /// The Bool "isBinary" specifies if the loaded data should be written as a string or a binary data array.
    /// </summary>
    public static bool LoadFromPersistentDataPath(string fileName, out object loadedData, bool isBinary = false)
    {
        try
        {
            string filePath = Application.persistentDataPath + "/" + fileName;
            // A missing file and a read error both give false with null, so callers cannot tell
            // them apart.
            if (File.Exists(filePath))
            {
                // loadedData is a byte[] when isBinary is set and a string otherwise; callers must
                // cast to match.
                if (isBinary)
                {
                    loadedData = File.ReadAllBytes(filePath);
                }
                else
                {
                    loadedData = File.ReadAllText(filePath);
                }

                return true;
            }

            loadedData = null;
            return false;
        }
        catch (Exception ex)
        {
            if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError(ex.Message + ex.StackTrace);
            loadedData = null;
            return false;
        }
    }

    /// <summary>
    /// Creates a backup at the given location for the given savepath
    /// </summary>
    public static void MakeBackup(string fromSaveKey, string toBackupKey, ref string ErrorLog)
    {
        string filePath = Application.persistentDataPath + "/" + fromSaveKey;
        if (File.Exists(filePath))
        {
            string backupPath = Application.persistentDataPath + "/" + toBackupKey;
            // Overwrite is on, so an older backup is always replaced.
            File.Copy(filePath, backupPath, true);
        }
        else
        {
            // A missing source only appends to ErrorLog; File.Copy failures still throw to the
            // caller.
            ErrorLog += "Could not find original save game at path: " + filePath + "!\n";
        }
    }

    /// <summary>
    /// Checks if the given save game exists. if it doesn't check if a backup file exist. if this is the case, restore the backup.
    /// </summary>
    public static void RestoreBackupIfSaveGameMissing(string saveKey, string backupKey, ref string ErrorLog)
    {
        string filePath = Application.persistentDataPath + "/" + saveKey;
        if (!File.Exists(filePath))
        {
            // Savegame does not exist, check for backup!
            string backupPath = Application.persistentDataPath + "/" + backupKey;
            if (File.Exists(backupPath))
            {
                // No overwrite flag is needed because the save file was just found missing.
                File.Copy(backupPath /*sourceFileName*/, filePath /*destFileName*/ );
                ErrorLog += "Backup file found! Restoring old file:\n" + backupPath;
            }
        }
    }

    /// <summary>
    /// Restores a Backup file if one is present
    /// </summary>
    public static bool RestoreBackup(string savegameKey, string backupKey, ref string ErrorLog)
    {
        string filePath = Application.persistentDataPath + "/" + savegameKey;
        string backupPath = Application.persistentDataPath + "/" + backupKey;
        if (File.Exists(backupPath))
        {
            if (File.Exists(filePath))
            {
                // File.Copy without overwrite throws if the target exists, hence the delete first;
                // if the copy then fails the save file is already gone.
                File.Delete(filePath);
            }
            File.Copy(backupPath /*sourceFileName*/, filePath /*destFileName*/ );
            ErrorLog += "Backup file found! Restoring old file:\n" + backupPath;
            return true;
        }
        // False only when no backup exists; copy errors throw.
        return false;
    }
    #endregion

    // Methods dealing with migrating from a savegame to another
    #region Migration/Update of SaveGames
    /// <summary>
    /// Visitor Pattern to migrate a savegame onto a new instance of a migrated object.
    /// Migrates the fields to be saves. Non savables stay on default values, unless prervation is specified
    /// 
    /// from: the object containing the values to migrate
    /// to: the object that the values should be migrated to - If you have to migrate objects, create a new instance of the target object type!
    /// preserveNonSavables: if this is true than the non savables stay on the default value of the "to"-object instead of being overriden
    /// errorString: if an exception occurs errorString is used to print/share the complete exception message
    /// </summary>
    public static bool MigrateSavableFields(object from, object to, bool preserveNonSavables, out string errorString)
    {
        // Starts true and is only ever set to false; errors pile up in errorString instead of
        // stopping the walk.
        bool succes = true;
        errorString = string.Empty;
        // The ref arguments are locals here, so replacing the root value (an array, a list or a
        // boxed struct) never reaches the caller; only field writes on a class instance do.
        MirgrateSavableFieldsRecursive(ref from, ref to, preserveNonSavables, ref succes, ref errorString, true);

        return succes;
    }

    private static void MirgrateSavableFieldsRecursive(ref object from, ref object to, bool preserveNonSavables, ref bool succes, ref string errorString, bool isRootObject = false)
    {
        if (from == null || to == null)
        {
            errorString += "'from' or 'to' is null. from: " + from + ", to: " + to + "\n";
            succes = false;
            return;
        }

        Type fromType = from.GetType();
        Type toType = to.GetType();
        // Runtime types must match exactly, so a derived instance on one side fails.
        if (fromType != toType)
        {
            errorString += "MirgrateSavableFieldsRecursive ERROR: FromType & ToType are not equal! from: " + fromType.FullName + ", to: " + toType.FullName + "\n";
            succes = false;
            return;
        }

        // Below the root without preservation the saved value is taken over by reference, so from
        // and to then share nested objects.
        if (!isRootObject && !preserveNonSavables)
        {
            to = from;
        }
        else if (fromType.IsPrimitive || fromType.IsValueType)
        {
            to = from;
        }
        else if (fromType.IsArray)
        {
            Array fromArray = (Array)from;
            Array toArray = (Array)to;
            MigrateArrayValues(ref fromArray, ref toArray, preserveNonSavables, ref succes, ref errorString);
            // Takes the ref result, not the return value: an empty saved array leaves the target's
            // own array in place.
            to = toArray;
        }
        // continue Recursiveness with the containing values/fields
        else if (fromType.IsGenericType && fromType.GetGenericTypeDefinition() == PersistEnvironment.genericListType)
        {
            // .NET Generic List
            Type internalListType = fromType.GetGenericArguments()[0];
            IList fromList = (IList)from;
            IList toList = (IList)to;

            try
            {
                // convert to Arrays, migrate them, and convert back to the generic list!
                Array fromArray = GenericListToArray(fromList);
                Array toArray = GenericListToArray(toList);
                // Here the return value is used, so an empty saved list empties the target, and a
                // failed migration returns null, which makes ArrayToGenericList throw into the
                // catch below.
                Array migratedArray = MigrateArrayValues(ref fromArray, ref toArray, preserveNonSavables, ref succes, ref errorString);
                // Convert back...
                to = ArrayToGenericList(internalListType, migratedArray);
            }
            catch (Exception ex)
            {
                errorString += "MigrateArrayValues ERROR THROWN: 'GenericListToArray' or 'ArrayToGenericList' failed!\n" + ex.Message + ex.StackTrace + "\n";
                succes = false;
            }
        }
        else // Object & Props & Structs, etc!!
        {
            try
            {
                FieldInfo[] fields = fromType.GetFieldsFromInheritanceChain(PersistEnvironment.fieldFlags);
                // Check the current Type wether they are compacted or not
                bool isTypeSlim = PersistEnvironment.normal_to_slim.ContainsValue(fromType);
                // Go through all members and extract their values & Types
                foreach (FieldInfo field in fields)
                {
                    if (!isTypeSlim && !Attribute.IsDefined(field, PersistEnvironment.savableAttribute))
                        continue;
                    object fromValue = field.GetValue(from);
                    // if serialized (persistent) data is null, set the target to null as well
                    if (fromValue == null)
                    {
                        // A null in the saved data clears the target field even when preserving.
                        field.SetValue(to, null);
                    }
                    else if (!preserveNonSavables)
                    {
                        // Assigned by reference, so the target shares the saved object.
                        field.SetValue(to, fromValue);
                    }
                    else
                    {
                        // preserve the default values, for example use default values for non savables
                        object toValue = field.GetValue(to);
                        // A null target has no defaults to keep, so the saved value is taken
                        // directly.
                        if (toValue == null)
                        {
                            // object is null, just use defaults
                            field.SetValue(to, fromValue);
                        }
                        else
                        {
                            MirgrateSavableFieldsRecursive(ref fromValue, ref toValue, preserveNonSavables, ref succes, ref errorString);
                            // Written back because the recursion may replace toValue, as for
                            // arrays, lists and value types.
                            field.SetValue(to, toValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One failing field stops the rest of this object; fields handled before it stay
                // written.
                errorString += "MigrateArrayValues ERROR THROWN: Recursive 'MirgrateSavableFieldsRecursive' or field.SetValue failed!\n" + ex.Message + ex.StackTrace + "\n";
                succes = false;
            }
        }
    }

    /// <summary>
    /// Creates a Generic List of the given Type
    /// </summary>
    public static IList ArrayToGenericList(Type elementType, Array data)
    {
        // Items must be assignable to elementType, or Add throws ArgumentException.
        Type listType = typeof(List<>).MakeGenericType(elementType);
        IList newList = (IList)Activator.CreateInstance(listType);

        foreach (var item in data)
        {
            newList.Add(item);
        }
        return newList;
    }

    /// <summary>
    /// Converts a Generic List (IList) to an Array
    /// Final Array Type is casted from the list Type!
    /// </summary>
    public static Array GenericListToArray(IList list)
    {
        Type listType = list.GetType();

        Type[] types = list.GetType().GetGenericArguments();
        // Without generic arguments this only works when list is itself an array; other
        // non-generic lists have no element type and CreateInstance throws.
        if (types == null || types.Length == 0)
        {
            Array tmpArray = Array.CreateInstance(listType.GetElementType(), list.Count);
            list.CopyTo(tmpArray, 0);
            return tmpArray;
        }

        // Example: a List<int> with 3 items gives an int[3].
        Array newArr = Array.CreateInstance(types[0], list.Count);
        list.CopyTo(newArr, 0);
        return newArr;
    }

    /// <summary>
    /// This method migrates the data of an array onto the fresh non-migrated target.
    /// WATCH OUT: the array entries need a public or public BackingField and a default empty constructor to function!
    /// </summary>
    private static Array MigrateArrayValues(ref Array fromArray, ref Array toArray, bool preserveNonSavables, ref bool succes, ref string errorString)
    {
        try
        {
            // A null result makes the list path throw in ArrayToGenericList.
            if (fromArray == null)
                return null;

            // With no target, or nothing saved, the saved array is returned unchanged.
            if (toArray == null || fromArray.Length == 0)
                return fromArray;

            // Example: target 3 entries, saved 5: the result has 5, entries 0 to 2 keep the
            // target's objects and get migrated, 3 and 4 are taken straight from the save. With
            // target 5 and saved 3 the extra 2 target entries stay untouched.
            int length = Mathf.Min(toArray.Length, fromArray.Length);
            if (toArray.Length < fromArray.Length)
            {
                // Element type comes from the target array so the resized array can hold its
                // entries.
                Array resizedArray = Array.CreateInstance(toArray.GetType().GetElementType(), fromArray.Length);
                Array.Copy(toArray, resizedArray, toArray.Length);
                Array.Copy(fromArray, toArray.Length, resizedArray, toArray.Length, fromArray.Length - toArray.Length);
                toArray = resizedArray;
            }
            for (int i = 0; i < length; i++)
            {
                object fromArrayValue = fromArray.GetValue(i);

                // A null saved entry keeps the target's entry.
                if (fromArrayValue == null) // if loaded array has not this value, skip it
                    continue;

                object toArrayValue = toArray.GetValue(i);
                MirgrateSavableFieldsRecursive(ref fromArrayValue, ref toArrayValue, preserveNonSavables, ref succes, ref errorString);
                // Written back because value-type entries are boxed copies and the recursion may
                // replace the entry.
                toArray.SetValue(toArrayValue, i);
            }
            return toArray;
        }
        catch (Exception ex)
        {
            errorString += "MigrateArrayValues ERROR THROWN:\n" + ex.Message + ex.StackTrace + "\n";
            succes = false;
            // Null signals failure; succes and errorString carry the details.
            return null;
        }
    }
    #endregion
}
