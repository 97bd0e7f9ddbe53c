/*
 * Serializable data shapes for landmarks and their GPS check-in areas, the player's own check-in
 * history, and lists of app names. GpsLocation adds coordinate equality operators and a zero value
 * used as the default last known location. PersonalCheckinData grows its check-in array by one on
 * each Add, stamping the entry with BlueSquareHelper's Unix timestamp, and its Contains overloads
 * match entries by landmark key.
 */
using System;
using System.Xml.Serialization;

namespace RALTAVEL.BlueSquare
{
    [Serializable]
    public class GpsArea
    {
        public GpsLocation location;
        public GpsRange range;
    }

    [Serializable]
    public class GpsLocation
    {
        public float latitude;
        public float longitude;

        public GpsLocation() { }

        public GpsLocation(float latitude, float longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }

        /// <summary>
        /// Returns a new instance on each call with both coordinates at 0, so no caller shares or
        /// alters a common zero object.
        /// </summary>
        public static GpsLocation zero
        {
            get { return new GpsLocation(); }
        }

        public override string ToString()
        {
            return "GpsLocation [latitude: " + latitude + ", longitude: " + longitude + "]";
        }

        /// <summary>
        /// Compares both coordinates with exact float equality. Equals and GetHashCode are not
        /// overridden here, so Equals and hashed collections still use references.
        /// </summary>
        public static bool operator ==(GpsLocation a, GpsLocation b)
        {
            return a.latitude == b.latitude && a.longitude == b.longitude;
        }

        public static bool operator !=(GpsLocation a, GpsLocation b)
        {
            return a.latitude != b.latitude || a.longitude != b.longitude;
        }
    }

    [Serializable]
    public class BlueSquareLandmarkData
    {
        public int version;
        public BlueSquareLandmark[] landmarks;
    }

    [Serializable]
    public class BlueSquareLandmark
    {
        public string landmarkKey;
        public string name;
        public string description;
        public GpsArea[] checkinAreas;

        public override string ToString()
        {
            return "BlueSquareLandmark [" + landmarkKey + " - " + name + " ]";
        }
    }

    [Serializable]
    public class PersonalCheckinData
    {
        public int version;
        public double lastKnownTimeStamp;
        /// <summary>
        /// Starts at the 0,0 location from GpsLocation.zero.
        /// </summary>
        public GpsLocation lastKnownLocation =  GpsLocation.zero;
        public PersonalCheckin[] checkins = new PersonalCheckin[0];

        /// <summary>
        /// No duplicate check is made, so callers use Contains first if one check-in per landmark
        /// is wanted. Array.Resize allocates a longer array: with 2 check-ins the new one lands at
        /// index 2.
        /// </summary>
        public void Add(string landmarkKey, GpsLocation personalLocation)
        {
            PersonalCheckin tempCheckin = new PersonalCheckin();
            tempCheckin.landmarkKey = landmarkKey;
            tempCheckin.personalLocation = personalLocation;
            tempCheckin.timestamp = BlueSquareHelper.GetUnixTimeStamp();

            Array.Resize(ref checkins, checkins.Length + 1);
            checkins[checkins.Length - 1] = tempCheckin;
        }

        public bool Contains(string landmarkKey)
        {
            // A null array counts as "not checked in"; otherwise the first entry with an exactly
            // equal key decides.
            if (checkins == null) return false;
            return Array.Find(checkins, delegate (PersonalCheckin item)
            {
                return item.landmarkKey == landmarkKey;
            }) != null;
        }

        public bool Contains(BlueSquareLandmark landmark)
        {
            if (checkins == null) return false;
            // Same match as the string overload, using the landmark's key.
            return Array.Find(checkins, delegate (PersonalCheckin item)
            {
                return item.landmarkKey == landmark.landmarkKey;
            }) != null;
        }

        /// <summary>
        /// Extra types handed to the XML serializer so the nested location and check-in arrays can
        /// be written.
        /// </summary>
        internal static Type[] GetIncludedTypes()
        {
            return new Type[] { typeof(GpsLocation), typeof(PersonalCheckin), typeof(PersonalCheckin[]) };
        }
    }

    [Serializable]
    public class PersonalCheckin
    {
        public string landmarkKey;
        public GpsLocation personalLocation;
        public double timestamp;
    }

    /// <summary>
    /// Contains names of apps that may be used to spoof GPS locations
    /// </summary>
    [Serializable]
    public class BlackListData
    {
        public int version;
        public string[] ExceptionAppNames;
        public string[] MatchingAppNames;
        public string[] ContainingAppWordsCS;

        /// <summary>
        /// Lower-cases the three arrays in place, walking each from its last index to 0.
        /// </summary>
        public void ToLower()
        {
            int i = ExceptionAppNames.Length;
            while (--i > -1)
            {
                ExceptionAppNames[i] = ExceptionAppNames[i].ToLower();
            }
            i = MatchingAppNames.Length;
            while (--i > -1)
            {
                MatchingAppNames[i] = MatchingAppNames[i].ToLower();
            }

            i = ContainingAppWordsCS.Length;
            while (--i > -1)
            {
                ContainingAppWordsCS[i] = ContainingAppWordsCS[i].ToLower();
            }
        }
    }
}
