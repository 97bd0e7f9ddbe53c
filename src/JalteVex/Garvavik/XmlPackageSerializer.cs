using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// This Class handles the XML Serialization for a single PersistDataPackage (See Code Below)
    /// </summary>
    public static class XmlPackageSerializer
    {
        /// <summary>
        /// Serializes a given DataPackage into an XML String
        /// </summary>
        public static string SerializeDataPackage(PersistDataPackage dataPackage)
        {
            // Stays null if anything below throws.
            string serializedData = null;

            try
            {
            StringWriter writer = new StringWriter();

			// These types must match the list used in DeserializeDataPackage, or existing saves
			// cannot be read back.
			Type[] includedTypes = new Type[] { typeof(PersistBaseData), typeof(PersistObject), typeof(PersistCollection), typeof(PersistObjectDescriptor), typeof(PersistCollectionDescriptor), typeof(PersistDataType) };
            // This constructor overload is not cached by the framework, so every call builds the
            // serialization code again.
            XmlSerializer myPersistanceSerializer = new XmlSerializer(typeof(PersistDataPackage), includedTypes);

            myPersistanceSerializer.Serialize(writer, dataPackage);

            serializedData = writer.ToString();

            // Skipped when Serialize throws; StringWriter holds no file or system handle.
            writer.Close();
            writer = null;
            }
            catch (System.Exception ex)
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("SerializeDataPackage: " + ex.Message + ex.StackTrace);
            }

            return serializedData;
        }

        /// <summary>
        /// Deserializes a given XML string and returns the DataPackage that was contained or null in case of any error!
        /// </summary>
        public static PersistDataPackage DeserializeDataPackage(string dataString)
        {
            // Stays null on any error, including malformed XML or a null dataString.
            PersistDataPackage dataPackage = null;

            try
            {
            StringReader reader = new StringReader(dataString);

            Type[] includedTypes = new Type[] { typeof(PersistBaseData), typeof(PersistObject), typeof(PersistCollection), typeof(PersistObjectDescriptor), typeof(PersistCollectionDescriptor), typeof(PersistDataType) };
            XmlSerializer myPersistanceSerializer = new XmlSerializer(typeof(PersistDataPackage), includedTypes);

            XmlReaderSettings settings = new XmlReaderSettings();
            // With no resolver, external entities and DTD references in the input are never
            // fetched.
            settings.XmlResolver = null;
            dataPackage = (PersistDataPackage)myPersistanceSerializer.Deserialize(XmlReader.Create(reader, settings));

            reader.Close();
            reader = null;
            }
            catch (System.Exception ex)
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("DeserializeDataPackage: " + ex.Message + ex.StackTrace);
            }

            return dataPackage;
        }

        /// <summary>
        /// Serializes a given object into an XML String
        /// </summary>
        public static string SerializeSingleObject(object dataObject, Type[] includedTypes = null)
        {
            string serializedObject = null;

            try
            {
            StringWriter writer = new StringWriter();

            // Uses the runtime type of dataObject; a null dataObject throws here and gives null.
            XmlSerializer myPersistanceSerializer = includedTypes != null ? 
                new XmlSerializer(dataObject.GetType(), includedTypes) : new XmlSerializer(dataObject.GetType());

            myPersistanceSerializer.Serialize(writer, dataObject);

            serializedObject = writer.ToString();

            writer.Close();
            writer = null;
            }
            catch (System.Exception ex)
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("SerializeSingleObject: " + ex.Message + ex.StackTrace);
            }

            return serializedObject;
        }

        /// <summary>
        /// Deserializes a given XML string and returns the object that was contained or the default value in case of any error!
        /// </summary>
        public static T DeserializeSingleObject<T>(string dataString, Type[] includedTypes = null)
        {
            // On failure this returns default(T), which for value types is indistinguishable from
            // a stored zero or false.
            T targetObject = default(T);

            try
            {
            StringReader reader = new StringReader(dataString);

            XmlSerializer myPersistanceSerializer = includedTypes != null ?
                new XmlSerializer(typeof(T), includedTypes) : new XmlSerializer(typeof(T));

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            // The XML root element must match the root name of T, or Deserialize throws.
            targetObject = (T)myPersistanceSerializer.Deserialize(XmlReader.Create(reader, settings));


            reader.Close();
            reader = null;
            }
            catch (System.Exception ex)
            {
                if (DebugMaster.LOGS_LEVEL >= 1)
                Debug.LogError("DeserializeSingleObject: " + ex.Message + ex.StackTrace);
            }

            return targetObject;
        }
    }

    /// <summary>
    /// Serializeable class
    /// PersistDataPackage that contains:
    /// * Descriptor & BaseData Objects
    /// * Booleans to tell us what we have to deserialize
    /// </summary>
	#region Serializable Structures
    [Serializable]
    [XmlRootAttribute(ElementName = "pa")]
    public class PersistDataPackage
    {
        /// <summary>
        /// Element names are the XML tags in saved files; renaming any of them breaks reading
        /// existing saves.
        /// </summary>
        [XmlElementAttribute(ElementName = "incProp")]
        public bool includeProperties;

        [XmlElementAttribute(ElementName = "objDes")]
        public PersistObjectDescriptor[] objectDescriptors;

        [XmlElementAttribute(ElementName = "collDes")]
        public PersistCollectionDescriptor[] collectionDescriptors;

        // now contains the whole data stuff...
        [XmlElementAttribute(ElementName = "root")]
        public PersistObject rootElement;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor.
		/// </summary>
		public PersistDataPackage() { }
		
		/// <summary>
		/// A plain method, not IDisposable: it only drops references so the graph can be collected,
		/// leaving the package empty.
		/// </summary>
		public void Dispose()
		{
			includeProperties = false;
			// dispose the arrays of descriptors and main data
			if(objectDescriptors != null)
			{
				int length = objectDescriptors.Length;
				// Walks from the last entry to the first, skipping null entries.
				while(--length > -1)
				{
					if(objectDescriptors[length] != null)
					{
						objectDescriptors[length].Dispose();
					}
				}
				objectDescriptors = null;
			}
			
			if(collectionDescriptors != null)
			{
				int length = collectionDescriptors.Length;
				while(--length > -1)
				{
					if(collectionDescriptors[length] != null)
					{
						collectionDescriptors[length].Dispose();
					}
				}
				collectionDescriptors = null;
			}
			
			if(rootElement != null)
			{
				rootElement.Dispose();
				rootElement = null;
			}
		}
    }

    /// <summary>
    /// Serializeable class - PersistObject that contains Representing-type, UniqueID and primitive values starting with their typID
    /// </summary>
    [Serializable]
    [XmlRootAttribute(ElementName = "ob")]
    public class PersistObject : PersistBaseData
    {
		/// <summary>
		/// Adds nothing to PersistBaseData; it differs only in its XML root name.
		/// </summary>
		public PersistObject() { }
    }

    /// <summary>
    /// Serializeable class - PersistCollection that inherits PersistObject! contains Representing-type, UniqueID and primitive values of its objects
    /// </summary>
    [Serializable]
    [XmlRootAttribute(ElementName = "col")]
    public class PersistCollection : PersistBaseData
    {
		/// <summary>
		/// Adds nothing to PersistBaseData; it differs only in its XML root name.
		/// </summary>
		public PersistCollection() { /* Empty constructor for serialization*/ }
    }

    /// <summary>
    /// The Collection and PersistObject Object work mostly the same, store the primitives, then the references and then the collections.
    /// </summary>
    [Serializable]
    public class PersistBaseData
    {
        [XmlElementAttribute(ElementName = "p")]
        public string primitiveValues = null;

        [XmlElementAttribute(ElementName = "o")]
        public PersistObject[] objectReferences = null;

        [XmlElementAttribute(ElementName = "c")]
        public PersistCollection[] collections = null;

		/// <summary>
		/// Has no element attribute, so it is written under the tag "IDS"; "-1" is the value when
		/// the element is absent.
		/// </summary>
		public string IDS = "-1";

        /// <summary>
        /// Empty Constructor for Xml (with inheritance)
        /// </summary>
		public PersistBaseData() { }
		
		/// <summary>
		/// Recursive Dispose method. CLears primitive references, and dispose from data from child references & collections!
		/// </summary>
        public virtual void Dispose()
		{
			// Recurses through child objects and collections, so the whole subtree is cleared.
			IDS = null;
			primitiveValues = null;
			
			if(objectReferences != null)
			{
				int length = objectReferences.Length;
				while(--length > -1)
				{
					if(objectReferences[length] != null)
					{
						objectReferences[length].Dispose();
					}
				}
				objectReferences = null;
			}
			
			if(collections != null)
			{
				int length = collections.Length;
				while(--length > -1)
				{
					if(collections[length] != null)
					{
						collections[length].Dispose();
					}
				}
				collections = null;
			}
		}
    }

    /// <summary>
    /// Object Descriptor class, for serialization
    /// </summary>
    [Serializable]
    [XmlRootAttribute(ElementName = "pDesc")]
    public class PersistObjectDescriptor
    {
        [XmlElementAttribute(ElementName = "ID")]
        public int uniqueID;

        [XmlElementAttribute(ElementName = "rt")]
        public string representingInstanceType; // full type name with namespace + assemblyName & cannot be generic (like a list or something)

        [XmlElementAttribute(ElementName = "fn")]
        public string[] fieldNames;

        [XmlElementAttribute(ElementName = "ft")]
        public PersistDataType[] fieldTypes;

        /// <summary>
        /// Empty Constructor for Xml (with inheritance)
        /// </summary>
        public PersistObjectDescriptor() { }

        /// <summary>
        /// Clears all data to hopefully free up memory sooner ;)
        /// </summary>
        public void Dispose()
        {
            uniqueID = 0;
            representingInstanceType = null;
            fieldNames = null;
            fieldTypes = null;
        }
    }

    /// <summary>
    /// Class that holds the Data needed to describe a Collection (the elementArray) and the representing instance type (maybe not very important, if for example we already target List-Instancing)
    /// </summary>
    [Serializable]
    [XmlRootAttribute(ElementName = "cDesc")]
    public class PersistCollectionDescriptor
    {
        [XmlElementAttribute(ElementName = "ID")]
        public int uniqueID;

        // The type of the collection entries, is known before runtime.
        [XmlElementAttribute(ElementName = "ce")]
        public PersistDataType collectionElementType;

        // The representing Type of the collection, mostly like List
        [XmlElementAttribute(ElementName = "rc")]
        public string representingCollectionType;

		// The representing Type of the collection elements
        [XmlElementAttribute(ElementName = "re")]
        public string representingElementType;

        /// <summary>
        /// Empty Constructor for Xml (with inheritance)
        /// </summary>
		public PersistCollectionDescriptor() { }
		
		/// <summary>
        /// Clears all data to hopefully free up memory sooner ;)
        /// </summary>
		public void Dispose()
		{
			uniqueID = 0;
            // Reset to unknown rather than a default zero value.
            collectionElementType = PersistDataType.unknown;
			representingCollectionType = null;
			representingElementType = null;
		}
    }

    /// <summary>
    /// Mark any VAR as savable to the persistence sytem - does not affect XMlSerialization
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class Savable : Attribute { }
    #endregion
}
