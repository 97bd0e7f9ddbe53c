/*
 * Rebuilds an object graph from a persisted package by reflection. PackageDataDecodeInfo indexes
 * the package's object and collection descriptors by uniqueID, resolves their type names, and
 * keeps tables of objects and collections already rebuilt so that surrogate entries resolve to the
 * same instance. DecodeDataPackage builds that info and starts at the root element.
 * RebuildObjectRecursively and RebuildCollectionRecursively call each other, directly and through
 * HandlePolymorphicElement, and values are converted by ParsePrimaryValue. Most failures are
 * appended to the static ErrorLog rather than thrown, and DecodeComplete callbacks run only once
 * the whole graph exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// Contains information used to build a group of objects and members during the analisis of a persisted package.
    /// </summary>
    public class PackageDataDecodeInfo
    {
        /// <summary>
        /// When true, a descriptor field name that matches no field is also looked up as a
        /// property.
        /// </summary>
        public bool includeProperties = false;

        /// <summary>
        /// Holds only the descriptors whose type name Type.GetType could resolve, so lookups for
        /// unresolvable types fall through to null.
        /// </summary>
        public Dictionary<int, System.Type> representingObjectTypes = new Dictionary<int, System.Type>();
        /// <summary>
        /// Keyed by descriptor uniqueID, and Dictionary.Add throws on a repeated key, so two
        /// descriptors sharing an ID make the constructor fail.
        /// </summary>
        public Dictionary<int, PersistObjectDescriptor> objectDescriptors = new Dictionary<int, PersistObjectDescriptor>();
        public Dictionary<int, PersistCollectionDescriptor> collectionDescriptors = new Dictionary<int, PersistCollectionDescriptor>();

        /// <summary>
        /// Keyed by the objectID parsed from IDS and filled only for reference types; surrogate
        /// entries read their target from here.
        /// </summary>
        public Dictionary<int, object> decodedObjects = new Dictionary<int, object>();
        /// <summary>
        /// Keyed by collectionID and written only after a collection's elements are all built.
        /// </summary>
        public Dictionary<int, object> decodedCollections = new Dictionary<int, object>();
        /// <summary>
        /// Filled in the order objects are first created, parents before their children;
        /// DecodeDataPackage walks it after the root is done.
        /// </summary>
        public List<IPersistCompleteNotifyable> decodedNotifyables = new List<IPersistCompleteNotifyable>();

        public PackageDataDecodeInfo(PersistObjectDescriptor[] dataDescriptors, PersistCollectionDescriptor[] collectionDescriptors, bool includeProperties)
        {
            this.includeProperties = includeProperties;

            foreach (PersistObjectDescriptor descriptor in dataDescriptors)
            {
                // Type.GetType(string) returns null for a name it cannot find instead of throwing.
                Type t = Type.GetType(descriptor.representingInstanceType);
                if (t != null)
                    this.representingObjectTypes.Add(descriptor.uniqueID, t);
                // The descriptor is stored even when its type did not resolve; rebuilding such an
                // object then logs an error and yields null.
                this.objectDescriptors.Add(descriptor.uniqueID, descriptor);
            }

            foreach (PersistCollectionDescriptor descriptor in collectionDescriptors)
            {
                this.collectionDescriptors.Add(descriptor.uniqueID, descriptor);
            }
        }

        /// <summary>
        /// Unknown IDs give null rather than an exception, and callers treat null as a lookup
        /// failure.
        /// </summary>
        public System.Type GetObjectTypeByID(int descriptorID)
        {
            if (representingObjectTypes.ContainsKey(descriptorID))
                return representingObjectTypes[descriptorID];
            else
                return null;
        }

        public PersistObjectDescriptor GetObjectDescriptorByID(int descriptorID)
        {
            if (objectDescriptors.ContainsKey(descriptorID))
                return objectDescriptors[descriptorID];
            else
                return null;
        }

        public PersistCollectionDescriptor GetCollectionDescriptorByID(int descriptorID)
        {
            if (collectionDescriptors.ContainsKey(descriptorID))
                return collectionDescriptors[descriptorID];
            else
                return null;
        }
    }

    /// <summary>
    /// Provides the methods for getting back to original data from a persisted package.
    /// </summary>
    public static class PersistedDataDecoder
    {
        /// <summary>
        /// Accumulates messages for one decode and is cleared at the start of each
        /// DecodeDataPackage call, so it must be read before the next decode begins.
        /// </summary>
        public static string ErrorLog = string.Empty;

        /// <summary>
        /// Rebuilds an object or group of objects from a persisted package.
        /// </summary>
        public static object DecodeDataPackage(PersistDataPackage package)
        {
            ErrorLog = string.Empty;

            if (package == null)
                return null;

            // A fresh info object per call, so surrogate tables never carry over between packages.
            PackageDataDecodeInfo packageInfo = new PackageDataDecodeInfo(package.objectDescriptors, package.collectionDescriptors, package.includeProperties);

            // Every object must be built before any DecodeComplete runs, so notifications see a
            // fully linked graph.
            object resultObject = RebuildObjectRecursively(package.rootElement, packageInfo);
            for (int i = 0; i < packageInfo.decodedNotifyables.Count; i++)
            {
                packageInfo.decodedNotifyables[i].DecodeComplete();
            }

            // LOGS
            if (ErrorLog != string.Empty && DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning(ErrorLog);

            return resultObject;
        }

        // OBJECTS ///////////////////////////////////
        private static object RebuildObjectRecursively(PersistObject persistObject, PackageDataDecodeInfo packageInfo)
        {
            if (persistObject == null)
                return null;

            // IDS parses to objectID, surrogateFor and descriptorID; fewer than three values
            // yields null without a log entry.
            int[] ids = PersistenceHelper.ParseIDS(persistObject.IDS);
            if (ids.Length < 3)
            {
                return null;
            }

            int objectID = ids[0];
            int surrogateFor = ids[1];
            int descriptorID = ids[2];

            // A surrogateFor of 0 or more refers back to an object already rebuilt. For example, a
            // child whose IDS carries surrogateFor 5 receives the very instance stored under
            // objectID 5, so shared references stay shared.
            if (surrogateFor > -1)
            {
                if (packageInfo.decodedObjects.ContainsKey(surrogateFor))
                {
                    object surrogate = packageInfo.decodedObjects[surrogateFor];
                    return surrogate;
                }
                else
                {
                    ErrorLog += "Object marked as Surrogate, but wasn't encoded (yet)\n";
                    return null;
                }
            }

            // An objectID of -1 encodes a null reference.
            if (objectID == -1)
                return null;

            PersistObjectDescriptor descriptor = packageInfo.GetObjectDescriptorByID(descriptorID);
            Type objectType = packageInfo.GetObjectTypeByID(descriptorID);

            if (descriptor == null || objectType == null)
            {
                ErrorLog += "RebuildDataRecursively ERROR: type/descriptor could not be found! (descriptor ID: " + descriptorID + ")\n" +
                                    "descriptor: " + descriptor +
                                    "\nobjectType: " + objectType + "\n\n";
                return null;
            }

            // GetUninitializedObject runs no constructor and no field initializers, so every
            // member starts at its default (0, false or null) until filled below.
            object obj = FormatterServices.GetUninitializedObject(objectType);
            
            if (obj == null)
            {
                ErrorLog += "RebuildDataRecursively ERROR: " + objectType.FullName + " could not be instaciated using \"FormatterServices.GetUninitializedObject\"\n\n";
                return null;
            }
            // Value types are never registered, so a surrogate that points at one logs the "wasn't
            // encoded" message and yields null.
            if (objectType.IsClass)
                packageInfo.decodedObjects.Add(objectID, obj);
            // PreDataSet runs before any field is set; PostDataSet runs only at the end, after
            // defaults and RevertFromTable.
            bool isNotifyable = PersistEnvironment.iPersistDecodeNotifyable.IsAssignableFrom(objectType);
            if (isNotifyable)
                (obj as IPersistDecodeNotifyable).PreDataSet();

            if (PersistEnvironment.iPersistCompleteNotifyable.IsAssignableFrom(objectType))
                packageInfo.decodedNotifyables.Add((IPersistCompleteNotifyable)obj);    

            // One cursor each into primitiveValues, objectReferences and collections. Each
            // descriptor field consumes the next slot of the list matching its type, e.g. fields
            // [prim, obj, prim, coll] read primitive 0, object 0, primitive 1, collection 0.
            int primCount = 0;
            int objCount = 0;
            int colCount = 0;

            // With no field names the object is returned as created, skipping the default fill,
            // RevertFromTable and PostDataSet.
            if (descriptor.fieldNames == null)
                return obj;

            string[] primValues = null;
            // primValues stays null when the package stores no primitives.
            if (persistObject.primitiveValues != null && persistObject.primitiveValues != string.Empty)
                primValues = PersistenceHelper.SeparateValues(persistObject.primitiveValues);
            int fieldCount = descriptor.fieldNames.Length;
            List<MemberInfo> filledFields = new List<MemberInfo>(fieldCount);

            for (int i = 0; i < fieldCount; i++)
            {
                string fieldName = descriptor.fieldNames[i];
                PersistDataType fieldType = descriptor.fieldTypes[i];
                // Fields are tried first across the inheritance chain; properties only when the
                // package includes them.
                MemberInfo fieldPropertyMI = objectType.GetFieldFromInheritanceChain(fieldName, PersistEnvironment.fieldFlags);
                if (packageInfo.includeProperties && fieldPropertyMI == null)
                {
                    try
                    {
                        fieldPropertyMI = objectType.GetPropertyFromInheritanceChain(fieldName, PersistEnvironment.propertyFlags);
                    }
                    catch (System.Exception ex)
                    {
                        ErrorLog += ex.Message + ex.StackTrace + "\n\n";
                    }
                }

                if (fieldPropertyMI == null)
                {
                    // Example of the cursor rule: with fields [prim a, prim b] and a missing,
                    // primCount becomes 1 so b still reads primValues[1].
                    ErrorLog += "RebuildDataRecursively ERROR: Field \"" + fieldName + "\" could not be found on type: " + objectType.FullName + '\n';

                    // keep the array pointer pointing to the right position when the field is missing
                    switch (fieldType)
                    {
                        case PersistDataType.coll:
                            colCount++;
                            break;
                        case PersistDataType.obj:
                            objCount++;
                            break;
                        case PersistDataType.prim:
                            primCount++;
                            break;
                        default:
                            break;
                    }

                    continue;
                }
                else
                { // if the field is found on the type/instance, fill it
                    // Recorded before the value is set, so the default-fill pass below skips this
                    // member even if setting it fails.
                    filledFields.Add(fieldPropertyMI);
                    try
                    {
                        switch (fieldType)
                        {
                            case PersistDataType.prim:
                                string primitiveData = primValues[primCount];
                                // The nullPrimitive marker leaves the member at its uninitialized
                                // default.
                                if (primitiveData != PersistEnvironment.nullPrimitive)
                                {
                                    // The target type comes from the member itself, not from the
                                    // descriptor, so the member's current declared type decides
                                    // the parsing.
                                    fieldPropertyMI.SetValue(obj, ParsePrimaryValue(primitiveData, fieldPropertyMI.GetFieldPropertyType()), ref ErrorLog);
                                }
                                primCount++;
                                break;
                            case PersistDataType.obj:
                                PersistObject objectReference = persistObject.objectReferences[objCount];
                                int[] tempIDS = PersistenceHelper.ParseIDS(objectReference.IDS);
                                // Recursion may return a surrogate instance shared with other
                                // fields.
                                object subObject = RebuildObjectRecursively(objectReference, packageInfo);
                                // A null result leaves the member untouched, i.e. at its default.
                                if (subObject != null)
                                    fieldPropertyMI.SetValue(obj, subObject, ref ErrorLog);
                                objCount++;
                                break;
                            case PersistDataType.coll:
                                PersistCollection persistCollection = persistObject.collections[colCount];
                                int[] tempIDS2 = PersistenceHelper.ParseIDS(persistCollection.IDS);
                                object subCollection = RebuildCollectionRecursively(persistCollection, packageInfo);
                                if (subCollection != null)
                                    fieldPropertyMI.SetValue(obj, subCollection, ref ErrorLog);
                                colCount++;
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here skips only this member; the loop continues with the
                        // next descriptor field.
                        ErrorLog += "RebuildObjectRecursively - ERROR: " + ex.Message + ex.StackTrace;
                    }
                }
            }

            // Fields that the descriptor did not fill and that are still null get an empty List<T>
            // or a zero-length array; other null members stay null. Only fields are scanned here,
            // not properties.
            List<MemberInfo> objectFields = new List<MemberInfo>(objectType.GetFieldsFromInheritanceChain(PersistEnvironment.fieldFlags));
            foreach (MemberInfo objField in objectFields)
            {
                if (filledFields.Contains(objField))
                    continue;
                else
                {
                    try
                    {
                        if (IMemberInfoExtension.GetValue(objField, obj) == null)
                        {
                            Type MIType = objField.GetFieldPropertyType();
                            // Matches a closed form of the generic list definition, e.g. a
                            // List<int> field gets a new List<int> of the same element type.
                            if (MIType.IsGenericType && MIType.GetGenericTypeDefinition() == PersistEnvironment.genericListType)
                            {
                                Type[] typeArguments = MIType.GetGenericArguments();
                                if (typeArguments != null && typeArguments.Length > 0)
                                {
                                    Type listType = PersistEnvironment.genericListType.MakeGenericType(new Type[] { typeArguments[0] });
                                    IList newList = System.Activator.CreateInstance(listType) as IList;
                                    IMemberInfoExtension.SetValue(objField, obj, newList, ref ErrorLog);
                                }
                            }
                            else if (MIType.IsArray)
                            {
                                Type elementType = MIType.GetElementType();
                                if (elementType != null)
                                {
                                    // A zero-length array of the field's element type, e.g.
                                    // string[] becomes new string[0].
                                    System.Array newArray = Array.CreateInstance(elementType, 0);
                                    IMemberInfoExtension.SetValue(objField, obj, newArray, ref ErrorLog);
                                }
                            }
                            else if (MIType.IsPrimitive || MIType.IsValueType)
                                continue;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ErrorLog += "RebuildObjectRecursively - Fill default values ERROR: " + ex.Message + ex.StackTrace;
                    }
                }
            }
            // Takes obj by ref, so the object returned and passed to PostDataSet is whatever this
            // call leaves in obj.
            PersistEnvironment.RevertFromTable(ref obj);
            if (isNotifyable)
                (obj as IPersistDecodeNotifyable).PostDataSet();
            return obj;
        }

        // COLLECTIONS ///////////////////////////////////
        private static object RebuildCollectionRecursively(PersistCollection persistCollection, PackageDataDecodeInfo packageInfo)
        {
            if (persistCollection == null)
                return null;

            // Same three-part IDS layout as objects: collectionID, surrogateFor, descriptorID.
            int[] ids = PersistenceHelper.ParseIDS(persistCollection.IDS);
            if (ids.Length < 3)
            {
                return null;
            }

            int collectionID = ids[0];
            int surrogateFor = ids[1];
            int descriptorID = ids[2];

            // Resolves to the same collection instance built earlier; a collection is registered
            // only after its elements are built, so a surrogate reached from inside its own
            // elements finds nothing.
            if (surrogateFor > -1)
            {
                if (packageInfo.decodedCollections.ContainsKey(surrogateFor))
                {
                    object surrogate = packageInfo.decodedCollections[surrogateFor];
                    return surrogate;
                }
                else
                {
                    ErrorLog += "Object marked as Surrogate, but wasn't encoded (yet)\n";
                    return null;
                }
            }

            if (collectionID == -1)
                return null;

            PersistCollectionDescriptor collectionDescriptor = packageInfo.GetCollectionDescriptorByID(descriptorID);

            if (collectionDescriptor == null)
            {
                ErrorLog += "RebuildCollectionRecursively ERROR: type/descriptor could not be found! (descriptor ID: " + descriptorID + ")\n" +
                                    "descriptor: NULL " +
                                    "\nrepresentingElementType: Null \n";
                return null;
            }

            object[] elementData = null;
            // The descriptor's element kind picks the source array: strings for primitives,
            // PersistObjects or PersistCollections otherwise.
            switch (collectionDescriptor.collectionElementType)
            {
                case PersistDataType.unknown:
                    ErrorLog += "RebuildCollectionRecursively ERROR: persistCollection.elementType set to \"Unknown\" !";
                    return null;
                case PersistDataType.prim:
                    elementData = PersistenceHelper.SeparateValues(persistCollection.primitiveValues);
                    break;
                case PersistDataType.obj:
                    elementData = persistCollection.objectReferences;
                    break;
                case PersistDataType.coll:
                    elementData = persistCollection.collections;
                    break;
                default:
                    break;
            }

            // The stored element type name is resolved and then mapped through
            // SlimTypeToNormalType; a null result aborts with an error.
            Type collectionElementType = PersistEnvironment.SlimTypeToNormalType(Type.GetType(collectionDescriptor.representingElementType));

            if (collectionElementType == null)
            {
                ErrorLog += "RebuildCollectionRecursively ERROR: invalid elementType: " + collectionDescriptor.representingElementType + "\n";
                return null;
            }

            object result = null;
            // build it as a generic list
            if (collectionDescriptor.representingCollectionType == PersistEnvironment.genericListTypeName)
            {
                Type listType = PersistEnvironment.genericListType.MakeGenericType(new Type[] { collectionElementType });
                IList returnList = (IList)System.Activator.CreateInstance(listType);
                if (elementData != null && elementData.Length > 0)
                {
                    for (int i = 0; i < elementData.Length; i++)
                    {
                        returnList.Add(HandlePolymorphicElement(collectionDescriptor.collectionElementType, elementData, i, collectionElementType, packageInfo));
                    }
                }
                result = returnList;
            }
            else // build it as an array
            {
                // Array length equals the number of stored elements, so missing element data
                // produces an empty array rather than null.
                System.Array newArray = Array.CreateInstance(collectionElementType, elementData != null ? elementData.Length : 0);
                if (elementData != null && elementData.Length > 0)
                {
                    for (int i = 0; i < elementData.Length; i++)
                    {
                        newArray.SetValue(HandlePolymorphicElement(collectionDescriptor.collectionElementType, elementData, i, collectionElementType, packageInfo), i);
                    }
                }
                result = newArray;
            }

            if (result != null)
            {
                // Takes result by ref, so the registered and returned collection is whatever this
                // call leaves in result.
                PersistEnvironment.RevertFromTable(ref result);
                // Indexer assignment overwrites an existing entry instead of throwing on a
                // repeated collectionID.
                packageInfo.decodedCollections[collectionID] = result;
            }

            return result;
        }

        // depending on the collectionElementType, do one thing or the other
        private static object HandlePolymorphicElement(PersistDataType collectionElementType, object[] elementData, int idx, Type elementType, PackageDataDecodeInfo packageDecodeInfo)
        {
            // The casts rely on elementData having been chosen from the same element kind, which
            // holds because both switches read collectionDescriptor.collectionElementType.
            switch (collectionElementType)
            {
                case PersistDataType.prim:
                    return ParsePrimaryValue((string)elementData[idx], elementType);
                case PersistDataType.coll:
                    return RebuildCollectionRecursively((PersistCollection)elementData[idx], packageDecodeInfo);
                case PersistDataType.obj:
                    return RebuildObjectRecursively((PersistObject)elementData[idx], packageDecodeInfo);
                default:
                    return null;
            }
        }

        // UTILS ///////////////////////////////////
        private static object ParsePrimaryValue(string data, Type type)
        {
            if (type == typeof(string))
            {
                return data;
            }
            if (type == typeof(bool))
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case and throws on
                // anything else.
                return Convert.ToBoolean(data);
            }
            if (type.IsEnum)
            {
                // Enum.Parse accepts a member name or a numeric string and throws on an unknown
                // name.
                return Enum.Parse(type, data);
            }
            if (type == typeof(float))
            {
                return Convert.ToSingle(data);
            }
            if (type == typeof(double))
            {
                return Convert.ToDouble(data);
            }
            if (type == typeof(short))
            {
                return Convert.ToInt16(data);
            }
            if (type == typeof(int))
            {
                return Convert.ToInt32(data);
            }
            if (type == typeof(long))
            {
                return Convert.ToInt64(data);
            }
            if (type == typeof(ushort))
            {
                return Convert.ToUInt16(data);
            }
            if (type == typeof(uint))
            {
                return Convert.ToUInt32(data);
            }
            if (type == typeof(ulong))
            {
                return Convert.ToUInt64(data);
            }
            // Types not listed above, such as byte, char or decimal, produce null.
            return null;
        }
    }
}
