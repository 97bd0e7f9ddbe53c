using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JalteVex.Garvavik
{
    public static class PersistableDataEncoder
    {
        public static string ErrorLog = string.Empty;

        /// <summary>
        /// Analizes dataObject for fields marked with the savable attribute,
        /// and creates a PersistDataPackage from it, or the group of members and objects connected with it.
        /// </summary>
        public static PersistDataPackage EncodeDataPackage(object dataObject, bool includeProperties = false)
        {
            // A null root returns before ErrorLog is reset, so the log from the previous call is
            // left in place.
            if (dataObject == null)
                return null;

            // ErrorLog collects messages from this call only. It is written as a single warning at
            // the end when LOGS_LEVEL is at least 2.
            ErrorLog = string.Empty;

            PersistDataPackage dataPackage = new PersistDataPackage();
            PackageDataAnalizeInfo packageInfo = new PackageDataAnalizeInfo();
            dataPackage.includeProperties = includeProperties;
            packageInfo.includeProperties = includeProperties;

            dataPackage.rootElement = AnalyzeObjectRecursively(dataObject, packageInfo);
            // The array order follows dictionary enumeration. Each descriptor keeps its own
            // uniqueID, which is the number IDS refers to.
            dataPackage.objectDescriptors = new PersistObjectDescriptor[packageInfo.packageObjectDescriptors.Count];
            int i = 0;
            foreach (KeyValuePair<Type, PersistObjectDescriptor> descriptorPair in packageInfo.packageObjectDescriptors)
            {
                dataPackage.objectDescriptors[i] = descriptorPair.Value;
                i++;
            }
            dataPackage.collectionDescriptors = new PersistCollectionDescriptor[packageInfo.packageCollectionDescriptors.Count];
            i = 0;
            foreach (KeyValuePair<Type, PersistCollectionDescriptor> descriptorPair in packageInfo.packageCollectionDescriptors)
            {
                dataPackage.collectionDescriptors[i] = descriptorPair.Value;
                i++;
            }

            // EncodeComplete runs only once the whole graph has been walked. Each reference
            // instance is listed once, in first-visit order.
            for (int j = 0; j < packageInfo.encodedNotifyables.Count; j++)
            {
                packageInfo.encodedNotifyables[j].EncodeComplete();
            }

            // LOGS
            if (ErrorLog != string.Empty && DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning(ErrorLog);

            return dataPackage;
        }

        // OBJECTS ///////////////////////////////////
        private static PersistObject AnalyzeObjectRecursively(object dataObject, PackageDataAnalizeInfo packageInfo)
        {
            if (dataObject == null)
                return null;

            // check if the data object is a system that has it's encoding/decoding methods overwriten
            PersistEnvironment.ConvertFromTable(ref dataObject);

            PersistObject currentPersistObject = new PersistObject();
            // IDs grow in visit order, and a repeated instance still takes a fresh ID for its
            // surrogate entry.
            packageInfo.objectID++;
            int thisObjectID = packageInfo.objectID;
            int surrogateFor = -1;
            int objectDescriptorID = -1;

            Type dataObjectType = dataObject.GetType();

            // Only reference types are tracked. A value type is boxed anew each time, so it would
            // never match and is always encoded in full.
            if (dataObjectType.IsClass)
            {
                if (packageInfo.encodedObjects.ContainsKey(dataObject))
                    surrogateFor = packageInfo.encodedObjects[dataObject];
            }

            if (surrogateFor == -1)
            { // if it's not a recurring element
                bool isNotifyable = PersistEnvironment.iPersistEncodeNotifyable.IsAssignableFrom(dataObjectType);
                // PreDataGet runs before any field is read. PostDataGet runs after all fields,
                // including nested objects and collections, have been encoded.
                if (isNotifyable)
                    (dataObject as IPersistEncodeNotifyable).PreDataGet();

                if (PersistEnvironment.iPersistCompleteNotifyable.IsAssignableFrom(dataObjectType))
                    packageInfo.encodedNotifyables.Add((IPersistCompleteNotifyable)dataObject);

                // Registering before the fields are walked lets a reference cycle back to this
                // object turn into a surrogate instead of recursing forever.
                if (dataObjectType.IsClass)
                    packageInfo.encodedObjects.Add(dataObject, thisObjectID);

                // use the object type and it's members (public fields with the savable attribute), to create a data descriptor
                PersistObjectDescriptor descriptor = GetDataDescriptor(dataObjectType, packageInfo);
                objectDescriptorID = descriptor.uniqueID;

                // define sizes on storage arrays
                int primCount = 0;
                int objCount = 0;
                int colCount = 0;
                // The first pass only sizes the arrays. The second pass below must walk fieldTypes
                // in the same order so each counter fills its own array exactly.
                for (int i = 0; i < descriptor.fieldTypes.Length; i++)
                {
                    switch (descriptor.fieldTypes[i])
                    {
                        case PersistDataType.prim:
                            primCount++;
                            break;
                        case PersistDataType.obj:
                            objCount++;
                            break;
                        case PersistDataType.coll:
                            colCount++;
                            break;
                        default:
                            break;
                    }
                }
                string[] primValues = new string[primCount];
                PersistObject[] objectReferences = new PersistObject[objCount];
                PersistCollection[] collections = new PersistCollection[colCount];

                // create data from the instance of the dataObject
                primCount = 0;
                objCount = 0;
                colCount = 0;
                // This array lines up index for index with descriptor.fieldTypes. An entry is null
                // when the member could not be found, and that case is already logged.
                MemberInfo[] fieldMembers = GetFieldMembersByDescriptor(descriptor, dataObjectType, packageInfo);
                for (int i = 0; i < fieldMembers.Length; i++)
                {
                    MemberInfo fieldMember = fieldMembers[i];
                    if (fieldMember == null)
                    {
                        continue;
                    }

                    PersistDataType currentFieldDataType = descriptor.fieldTypes[i];
                    object fieldValue = fieldMember.GetValue(dataObject);
                    switch (currentFieldDataType)
                    {
                        case PersistDataType.prim:
                            // A null primitive field is stored as the nullPrimitive marker, not as
                            // a null string.
                            primValues[primCount] = fieldValue != null ? fieldValue.ToString() : PersistEnvironment.nullPrimitive;
                            primCount++;
                            break;
                        case PersistDataType.obj:
                            // A null reference field becomes the shared nullObject marker. Null
                            // list elements further down stay plain null.
                            objectReferences[objCount] = fieldValue != null ? AnalyzeObjectRecursively(fieldValue, packageInfo) : PersistEnvironment.nullObject;
                            objCount++;
                            break;
                        case PersistDataType.coll:
                            collections[colCount] = fieldValue != null ? AnalyzeCollectionRecursively(fieldValue, packageInfo) : PersistEnvironment.nullCollection;
                            colCount++;
                            break;
                    }
                }

                // All primitive values of the object are packed into one string in field order.
                currentPersistObject.primitiveValues = PersistenceHelper.ConcatenateValues(primValues);
                currentPersistObject.objectReferences = objectReferences;
                currentPersistObject.collections = collections;

                if (isNotifyable)
                    (dataObject as IPersistEncodeNotifyable).PostDataGet();
            }

            // IDS packs this visit's ID, the ID of the earlier encoding, and the descriptor ID. A
            // first visit with ID 5 and descriptor 2 gives 5, -1, 2. A later hit on the same
            // instance with ID 9 gives 9, 5, -1 and carries no values.
            currentPersistObject.IDS = PersistenceHelper.ConcatenateValues(new string[] { thisObjectID.ToString(), surrogateFor.ToString(), objectDescriptorID.ToString() });
            return currentPersistObject;
        }

        // COLLECTIONS ///////////////////////////////////
        private static PersistCollection AnalyzeCollectionRecursively(object dataObject, PackageDataAnalizeInfo packageInfo)
        {
            // check if the data object is a system that has it's encoding/decoding methods overwriten
            PersistEnvironment.ConvertFromTable(ref dataObject);

            PersistCollection currentCollection = new PersistCollection();
            packageInfo.collectionID++;
            int thisCollectionID = packageInfo.collectionID;
            int surrogateFor = -1;
            int collectionDescriptorID = -1;

            if (packageInfo.encodedCollections.ContainsKey(dataObject))
                surrogateFor = packageInfo.encodedCollections[dataObject];

            if (surrogateFor == -1)
            { // if it's not a recurring element
                Type dataObjectType = dataObject.GetType();

                // use the object type and it's members (public fields with the savable attribute), to create a data descriptor
                PersistCollectionDescriptor descriptor = GetCollectionDescriptor(dataObjectType, packageInfo);
                collectionDescriptorID = descriptor.uniqueID;

                // Only non-primitive collections are registered, so a shared list of primitives is
                // written out in full each time it appears. Registering before the elements are
                // walked turns cycles through collections into surrogates.
                if (descriptor.collectionElementType != PersistDataType.prim)
                    packageInfo.encodedCollections.Add(dataObject, thisCollectionID);

                int i = 0;
                // Anything that is not an IList is logged and still returns a collection carrying
                // its IDs but no values.
                if (dataObject is IList)
                {
                    IList dataObjectList = (IList)dataObject;

                    switch (descriptor.collectionElementType)
                    {
                        case PersistDataType.prim:
                            if (descriptor.representingElementType == "slimVector3" && DebugMaster.LOGS_LEVEL >= 3)
                                Debug.Log("slimVector3 found as PRIMITIVE!: " + dataObjectList.Count);
                            string[] primitiveValues = new string[dataObjectList.Count];

                            i = dataObjectList.Count;
                            // The loop walks back to front but writes by index, so the output
                            // order matches the list order.
                            while (--i > -1)
                            {
                                // Null elements stay null in a primitive list, unlike fields,
                                // which use nullPrimitive.
                                primitiveValues[i] = dataObjectList[i] != null ? dataObjectList[i].ToString() : null;
                            }
                            currentCollection.primitiveValues = PersistenceHelper.ConcatenateValues(primitiveValues);
                            break;
                        case PersistDataType.obj:
                            if (descriptor.representingElementType == "slimVector3" && DebugMaster.LOGS_LEVEL >= 3)
                                Debug.Log("slimVector3 found as OBJECT!: " + dataObjectList.Count);
                            PersistObject[] objects = new PersistObject[dataObjectList.Count];

                            i = dataObjectList.Count;
                            while (--i > -1)
                            {
                                objects[i] = dataObjectList[i] != null ? AnalyzeObjectRecursively(dataObjectList[i], packageInfo) : null;
                            }
                            currentCollection.objectReferences = objects;
                            break;
                        case PersistDataType.coll:
                            if (descriptor.representingElementType == "slimVector3" && DebugMaster.LOGS_LEVEL >= 3)
                                Debug.Log("slimVector3 found as COLLECTION!: " + dataObjectList.Count);
                            PersistCollection[] collections = new PersistCollection[dataObjectList.Count];

                            i = dataObjectList.Count;
                            while (--i > -1)
                            {
                                collections[i] = dataObjectList[i] != null ? AnalyzeCollectionRecursively(dataObjectList[i], packageInfo) : null;
                            }
                            currentCollection.collections = collections;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    ErrorLog += "It should be a list or array: " + dataObject.GetType().FullName + "\n";
                }
            }

            currentCollection.IDS = PersistenceHelper.ConcatenateValues(new string[] { thisCollectionID.ToString(), surrogateFor.ToString(), collectionDescriptorID.ToString() });
            return currentCollection;
        }

        // UTILS ///////////////////////////////////
        private static PersistDataType GetObjectPersistType(Type type)
        {
            // it's primitive
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return PersistDataType.prim;

            // handle collections
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == PersistEnvironment.genericListType))
                return PersistDataType.coll;

            // it's an object
            return PersistDataType.obj;
        }

        // fetch cached
        // or create a new one
        private static PersistObjectDescriptor GetDataDescriptor(Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            if (packageInfo.packageObjectDescriptors.ContainsKey(objectType))
                return packageInfo.packageObjectDescriptors[objectType];

            PersistObjectDescriptor descriptor = new PersistObjectDescriptor();
            // The ID is read before the counter is incremented, so descriptor IDs follow creation
            // order without gaps.
            descriptor.uniqueID = packageInfo.objectDescriptorID;
            // The descriptor is cached per type before its members are read, and later lookups in
            // this package reuse it.
            packageInfo.packageObjectDescriptors.Add(objectType, descriptor);
            packageInfo.objectDescriptorID++;

            // Create a list with all FieldMembers and PropertyMembers
            List<MemberInfo> FieldPropertyMIs = new List<MemberInfo>(objectType.GetFieldsFromInheritanceChain(PersistEnvironment.fieldFlags));
            if (packageInfo.includeProperties)
            {
                try
                {
                    // If property lookup throws, the message is logged and the descriptor keeps
                    // only its fields.
                    PropertyInfo[] propertyMIs = objectType.GetPropertiesFromInheritanceChain(PersistEnvironment.propertyFlags);
                    foreach (PropertyInfo propertyMemberInfo in propertyMIs)
                    {
                        if (Attribute.IsDefined(propertyMemberInfo, PersistEnvironment.savableAttribute))
                            FieldPropertyMIs.Add(propertyMemberInfo);
                    }
                }
                catch (System.Exception ex)
                {
                    ErrorLog += ex.Message + ex.StackTrace + "\n\n";
                }
            }

            int count = 0;
            List<string> fieldNames = new List<string>();
            List<PersistDataType> fieldTypes = new List<PersistDataType>();
            // Types that appear as values in normal_to_slim keep every member, with or without the
            // Savable attribute.
            bool isInherited = PersistEnvironment.normal_to_slim.ContainsValue(objectType);
            // populate fieldNames and fieldTypes from filtered fieldMembers
            foreach (MemberInfo MI in FieldPropertyMIs)
            {
                // get the fields of the object type
                Type MIType = MI.GetFieldPropertyType();

                // discard fields without [Savable]
                if (!isInherited && !Attribute.IsDefined(MI, PersistEnvironment.savableAttribute))
                    continue;

                fieldNames.Add(MI.Name);
                fieldTypes.Add(GetObjectPersistType(MIType));
                count++;
            }

            descriptor.representingInstanceType = objectType.FullName;
            descriptor.fieldNames = fieldNames.ToArray();
            descriptor.fieldTypes = fieldTypes.ToArray();
            fieldNames = null;
            fieldTypes = null;

            return descriptor;
        }

        private static MemberInfo[] GetFieldMembersByDescriptor(PersistObjectDescriptor descriptor, Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            // Descriptors are one per type within a package, so this cache is effectively per type
            // as well.
            if (packageInfo.packageFieldMembers.ContainsKey(descriptor))
                return packageInfo.packageFieldMembers[descriptor];

            List<MemberInfo> packageFieldMembers = new List<MemberInfo>();

            MemberInfo fieldMember;
            foreach (string fieldName in descriptor.fieldNames)
            {
                fieldMember = objectType.GetFieldFromInheritanceChain(fieldName, PersistEnvironment.fieldFlags);
                // Properties are tried only when no field has that name, so a field wins on a name
                // clash.
                if (packageInfo.includeProperties && fieldMember == null)
                {
                    try
                    {
                        fieldMember = objectType.GetPropertyFromInheritanceChain(fieldName, PersistEnvironment.propertyFlags);
                    }
                    catch (System.Exception ex)
                    {
                        ErrorLog += ex.Message + ex.StackTrace + "\n\n";
                    }
                }

                if (fieldMember == null)
                    ErrorLog += "MemberInfo Null! fieldName: " + fieldName + ", dataObjectType: " + objectType.FullName + "\n";
                // A null is still added so the result keeps the same positions as
                // descriptor.fieldNames.
                packageFieldMembers.Add(fieldMember);
            }
            MemberInfo[] result = packageFieldMembers.ToArray();
            packageInfo.packageFieldMembers.Add(descriptor, result);
            return result;
        }

        // fetch cached
        // or create a new one
        private static PersistCollectionDescriptor GetCollectionDescriptor(Type objectType, PackageDataAnalizeInfo packageInfo)
        {
            if (packageInfo.packageCollectionDescriptors.ContainsKey(objectType))
                return packageInfo.packageCollectionDescriptors[objectType];

            PersistCollectionDescriptor descriptor = new PersistCollectionDescriptor();
            descriptor.uniqueID = packageInfo.collectionDescriptorID;
            packageInfo.packageCollectionDescriptors.Add(objectType, descriptor);
            packageInfo.collectionDescriptorID++;

            Type elementType = null;
            if (objectType.IsArray)
            {
                // The element type is mapped to its slim type first, so both the classification
                // and representingElementType describe the slim type.
                elementType = PersistEnvironment.NormalTypeToSlimType(objectType.GetElementType());
                descriptor.representingCollectionType = objectType.FullName;
            }
            else if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == PersistEnvironment.genericListType)
            {
                elementType = PersistEnvironment.NormalTypeToSlimType(objectType.GetGenericArguments()[0]);
                descriptor.representingCollectionType = PersistEnvironment.genericListTypeName;
            }
            else
                descriptor.collectionElementType = PersistDataType.unknown;

            if (elementType != null)
            {
                descriptor.collectionElementType = GetObjectPersistType(elementType);
                descriptor.representingElementType = elementType.FullName;
            }
            else if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("Elementype == null");

            return descriptor;
        }
    }
}
