using System;
using System.Collections.Generic;
using System.Reflection;

namespace JalteVex.Garvavik
{
    /// <summary>
    /// Contains information used while a group of objects and members is analized into a persisted package
    /// (the encoder-side twin of PackageDataDecodeInfo).
    /// </summary>
    public class PackageDataAnalizeInfo
    {
        /// <summary>
        /// The decoder looks a stored name up as a property only when the package's
        /// includeProperties is true; otherwise only fields are matched.
        /// </summary>
        public bool includeProperties = false;

        // last given IDs; the first object, collection or descriptor gets the next one
        public int objectID = 0;
        public int collectionID = 0;
        public int objectDescriptorID = 0;
        public int collectionDescriptorID = 0;

        /// <summary>
        /// Keyed by Type, so each type gets one descriptor and one descriptor ID however many
        /// instances of it are analized.
        /// </summary>
        public Dictionary<Type, PersistObjectDescriptor> packageObjectDescriptors = new Dictionary<Type, PersistObjectDescriptor>();
        public Dictionary<Type, PersistCollectionDescriptor> packageCollectionDescriptors = new Dictionary<Type, PersistCollectionDescriptor>();
        public Dictionary<PersistObjectDescriptor, MemberInfo[]> packageFieldMembers = new Dictionary<PersistObjectDescriptor, MemberInfo[]>();

        // objects and collections already encoded, by instance (not by Equals), with the ID they were encoded under:
        // a second reference to one of them is stored as a surrogate of that ID
        public Dictionary<object, int> encodedObjects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        public Dictionary<object, int> encodedCollections = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        public List<IPersistCompleteNotifyable> encodedNotifyables = new List<IPersistCompleteNotifyable>();
    }
}
