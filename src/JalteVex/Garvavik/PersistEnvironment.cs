using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// The shared settings of the persistence system (PersistableDataEncoder, PersistedDataDecoder, PersistenceHelper):
    /// reflection flags and types, the markers for null values, the value separator,
    /// and the table of engine types that are stored as their "slim" stand-ins (plain structs of public fields).
    /// </summary>
    public static class PersistEnvironment
    {
        // fields and properties of every level of the inheritance chain are read one level at a time
        public const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public const BindingFlags propertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static readonly Type savableAttribute = typeof(Savable);
        public static readonly Type iPersistEncodeNotifyable = typeof(IPersistEncodeNotifyable);
        public static readonly Type iPersistDecodeNotifyable = typeof(IPersistDecodeNotifyable);
        public static readonly Type iPersistCompleteNotifyable = typeof(IPersistCompleteNotifyable);

        public static readonly Type genericListType = typeof(List<>);
        /// <summary>
        /// The open generic's full name carries no type argument. The decoder builds a
        /// List&lt;T&gt; only when a descriptor's collection type equals this name, and an array
        /// for any other name.
        /// </summary>
        public static readonly string genericListTypeName = typeof(List<>).FullName;

        // separates the values of a concatenated string (see PersistenceHelper.ConcatenateValues); a private use
        // character, valid in XML, that no text of the game holds (a string value holding it would be split)
        public const string valueSeparator = "\uE000";

        // a primitive field whose value was null
        public const string nullPrimitive = "\uE001null\uE001";

        /// <summary>
        /// An object field whose value was null: IDS of an object that was never encoded, decoded as null.
        /// A new one each time, as a package disposes its objects.
        /// </summary>
        public static PersistObject nullObject
        {
            get
            {
                PersistObject persistObject = new PersistObject();
                persistObject.IDS = NullIDS;
                return persistObject;
            }
        }

        /// <summary>
        /// A collection field whose value was null, decoded as null.
        /// </summary>
        public static PersistCollection nullCollection
        {
            get
            {
                PersistCollection persistCollection = new PersistCollection();
                persistCollection.IDS = NullIDS;
                return persistCollection;
            }
        }

        private static string NullIDS
        {
            // Object ID, surrogate ID and descriptor ID are all -1. A surrogate ID of -1 means
            // "not a surrogate", so the decoder then meets object ID -1 and returns null before
            // any descriptor lookup.
            get { return PersistenceHelper.ConcatenateValues(new string[] { "-1", "-1", "-1" }); }
        }

        /// <summary>
        /// Engine types that carry no [Savable] attributes, and the slim type each is stored as.
        /// </summary>
        public static readonly Dictionary<Type, Type> normal_to_slim = new Dictionary<Type, Type>()
        {
            { typeof(Vector2), typeof(slimVector2) },
            { typeof(Vector3), typeof(slimVector3) },
            { typeof(Quaternion), typeof(slimQuaternion) },
            { typeof(Color), typeof(slimColor) },
            { typeof(Color32), typeof(slimColor32) },
        };

        /// <summary>
        /// Null and any type missing from the table come back unchanged.
        /// </summary>
        public static Type NormalTypeToSlimType(Type type)
        {
            Type slimType;
            if (type != null && normal_to_slim.TryGetValue(type, out slimType))
                return slimType;
            return type;
        }

        /// <summary>
        /// Reverse lookup by a linear scan. A type that is no slim type comes back unchanged, so
        /// this may be called on any element type.
        /// </summary>
        public static Type SlimTypeToNormalType(Type type)
        {
            if (type == null)
                return null;

            foreach (KeyValuePair<Type, Type> pair in normal_to_slim)
            {
                if (pair.Value == type)
                    return pair.Key;
            }
            return type;
        }

        /// <summary>
        /// Replaces an engine value by its slim stand-in before it is encoded; other objects stay as they are.
        /// </summary>
        public static void ConvertFromTable(ref object dataObject)
        {
            if (dataObject == null)
                return;

            if (dataObject is Vector2)
            {
                Vector2 v = (Vector2)dataObject;
                // The slim struct is declared without new, so every field must be assigned before
                // it is boxed. A field added to a slim type without an assignment in this method
                // will not compile.
                slimVector2 slim;
                slim.x = v.x;
                slim.y = v.y;
                dataObject = slim;
            }
            else if (dataObject is Vector3)
            {
                Vector3 v = (Vector3)dataObject;
                slimVector3 slim;
                slim.x = v.x;
                slim.y = v.y;
                slim.z = v.z;
                dataObject = slim;
            }
            else if (dataObject is Quaternion)
            {
                Quaternion q = (Quaternion)dataObject;
                slimQuaternion slim;
                slim.x = q.x;
                slim.y = q.y;
                slim.z = q.z;
                slim.w = q.w;
                dataObject = slim;
            }
            else if (dataObject is Color)
            {
                Color c = (Color)dataObject;
                slimColor slim;
                slim.r = c.r;
                slim.g = c.g;
                slim.b = c.b;
                slim.a = c.a;
                dataObject = slim;
            }
            else if (dataObject is Color32)
            {
                // Channels are copied one by one with no scaling between byte and float ranges.
                Color32 c = (Color32)dataObject;
                slimColor32 slim;
                slim.r = c.r;
                slim.g = c.g;
                slim.b = c.b;
                slim.a = c.a;
                dataObject = slim;
            }
        }

        /// <summary>
        /// Turns a decoded slim stand-in back into the engine value; other objects stay as they are.
        /// </summary>
        public static void RevertFromTable(ref object dataObject)
        {
            if (dataObject == null)
                return;

            // Only exact slim types match; lists, arrays and other objects pass through untouched.
            if (dataObject is slimVector2)
            {
                slimVector2 slim = (slimVector2)dataObject;
                dataObject = new Vector2(slim.x, slim.y);
            }
            else if (dataObject is slimVector3)
            {
                slimVector3 slim = (slimVector3)dataObject;
                dataObject = new Vector3(slim.x, slim.y, slim.z);
            }
            else if (dataObject is slimQuaternion)
            {
                slimQuaternion slim = (slimQuaternion)dataObject;
                dataObject = new Quaternion(slim.x, slim.y, slim.z, slim.w);
            }
            else if (dataObject is slimColor)
            {
                slimColor slim = (slimColor)dataObject;
                dataObject = new Color(slim.r, slim.g, slim.b, slim.a);
            }
            else if (dataObject is slimColor32)
            {
                slimColor32 slim = (slimColor32)dataObject;
                dataObject = new Color32(slim.r, slim.g, slim.b, slim.a);
            }
        }
    }
}
