/*
 * Finds which landmark's check-in area holds a GPS position, stores the player's check-ins through
 * an encrypted XML helper, and on Android looks for blacklisted apps among the strings a URL
 * plugin returns. GetClosestLandmark measures each check-in area with the haversine formula in
 * CalculateDistance. It keeps the nearest landmark whose area radius contains the position, and
 * uses the loaded check-in data to report whether that landmark can still be checked in. Loading
 * and saving share one file name and one list of included types, so a saved object can be read
 * back.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RALTAVEL.BlueSquare
{
    /// <summary>
    /// Contains methods for the blue square feature and distance calculations.
    /// </summary>
    public static class BlueSquareHelper
    {
        #region File names
        private static string BlueSquareLandmarkSaveFile = "bslmdta";
        private static string PersonalCheckinSaveFile = "bschkndta";
        #endregion


        /// <summary>
        /// Returns the current Unix timestamp in seconds
        /// </summary>
        /// <returns></returns>
        public static double GetUnixTimeStamp()
        {
            // The epoch is built without a DateTimeKind, but subtraction ignores kind, so this
            // gives seconds since 1970 in UTC, including a fractional part.
            return (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        }

        #region Methods
        public static PersonalCheckinData LoadCheckins()
        {
            // Reads with the same file name and type list that SaveCheckins writes, so the two
            // must stay in step.
            return (PersonalCheckinData)SerializeAndEncryptHelper.LoadAndDeserializeXML<PersonalCheckinData>(PersonalCheckinSaveFile, PersonalCheckinData.GetIncludedTypes(), true);
        }

        public static void SaveCheckins(PersonalCheckinData personalCheckinData)
        {
            SerializeAndEncryptHelper.SerializeAndSaveXML<PersonalCheckinData>(personalCheckinData, PersonalCheckinSaveFile, PersonalCheckinData.GetIncludedTypes(), true);
        }


        /// <summary>
        /// Returns null when either data set is null or when no area contains the position.
        /// isAvailable is written only when a landmark is returned, and is false if the check-in
        /// data already contains that landmark.
        /// </summary>
        public static BlueSquareLandmark GetClosestLandmark(GpsLocation location, BlueSquareLandmarkData landmarkData, PersonalCheckinData checkinData, ref bool isAvailable)
        {
            if (landmarkData == null || checkinData == null)
            {
                return null;
            }

            int landmarkIndex = -1;
            float range = float.MaxValue;

            int i = landmarkData.landmarks.Length;
            // Scans landmarks from last to first; because a later match must be strictly closer, a
            // tie keeps the landmark with the higher index.
            while (--i > -1)
            {
                BlueSquareLandmark landmark = landmarkData.landmarks[i];
                bool isClosestFound = false;
                float closestDistance = -1;

                //Area Checking
                foreach (GpsArea range2 in landmark.checkinAreas)
                {
                    float newDistance = CalculateDistance(range2.location, location);
                    if (!float.IsNaN(newDistance))
                    {
                        float tempRadius = -1;
                        // Areas no nearer than the best match so far are skipped without a radius
                        // check.
                        if (newDistance < range)
                        {
                            // Radii are in kilometres, matching CalculateDistance. A range type
                            // not listed here leaves the radius at -1, so that area can never
                            // match. For example, a position 0.2 km from a hotspot matches; at 0.5
                            // km it does not, though it would match a building.
                            if (range2.range == GpsRange.hotspot)
                                tempRadius = 0.3f; //hotspot area due to low accuracy
                            else if (range2.range == GpsRange.building)
                                tempRadius = 1f;  //building area
                            else if (range2.range == GpsRange.airport)
                                tempRadius = 7.5f; //airport area
                            else if (range2.range == GpsRange.citySmall)
                                tempRadius = 15f;
                            else if (range2.range == GpsRange.cityMedium)
                                tempRadius = 25f;
                            else if (range2.range == GpsRange.cityLarge)
                                tempRadius = 50f;

                            if (newDistance < tempRadius)
                            {
                                closestDistance = newDistance;
                                isClosestFound = true;
                                // The first area that contains the position ends the scan for this
                                // landmark, so that area's distance, not a possibly nearer later
                                // area, is what competes below.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An area whose distance is NaN is skipped, and the error is logged only
                        // when the log level is at least 1.
                        if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError("Distance NAN: " + landmark.name);
                    }
                }
                // Keep the landmark whose check-in area is closest
                if (isClosestFound && closestDistance < range)
                {
                    landmarkIndex = i;
                    range = closestDistance;
                }
            }

            if (landmarkIndex != -1)
            {
                BlueSquareLandmark landmark = landmarkData.landmarks[landmarkIndex];
                isAvailable = !checkinData.Contains(landmark);
                return landmark;
            }

            return null;

        }

        private static string GetCurTimeString()
        {
            DateTime tempDTime = DateTime.Now;
            // Uses local time with unpadded fields, so 9:05:07 is written as 9:5:7.
            return string.Format("{0}:{1}:{2}", tempDTime.Hour, tempDTime.Minute, tempDTime.Second);
        }

        /// <summary>
        /// This one calculates the distance in km between two GPS locations
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        private static float CalculateDistance(GpsLocation d1, GpsLocation d2)
        {
            // Haversine formula on a sphere. Example: two points one degree of latitude apart on
            // the same meridian give dLat 0.01745 rad, a about 0.0000762, c about 0.01745 and d
            // about 111.2 km.
            float R = 6371f; // Radius of the earth in km
            float dLat = (d2.latitude - d1.latitude) * Mathf.Deg2Rad;
            float dLon = (d2.longitude - d1.longitude) * Mathf.Deg2Rad;
            float sinLat = Mathf.Sin(dLat / 2);
            float sinLon = Mathf.Sin(dLon / 2);
            float a = sinLat * sinLat + sinLon * sinLon * Mathf.Cos(d1.latitude * Mathf.Deg2Rad) * Mathf.Cos(d2.latitude * Mathf.Deg2Rad);
            float c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1 - a));
            float d = R * c; // Distance in km
            return d;
        }

        public static bool CheckGPSSpoofed(BlackListData blackList, out string suspiciousAppName)
        {
            // Assigned first so the out value is set on every return path.
            suspiciousAppName = string.Empty;

            // On any platform other than Android the check reports no spoofing.
            if (Application.platform != RuntimePlatform.Android) return false;

            string[] urls = UnityUrlPlugin.Instance.GetURL();

            if (blackList == null || urls == null) return false;

            int i = urls.Length;
            while (--i > -1)
            {
                // Lowercased so that case is ignored in the comparisons. Blacklist entries are
                // compared as they are, so they only match if written in lowercase.
                urls[i] = urls[i].ToLower();
            }

            // One exact exception name anywhere in the list clears the device, even if another
            // entry is blacklisted.
            i = blackList.ExceptionAppNames.Length;
            while (--i > -1)
            {
                string exceptionString = blackList.ExceptionAppNames[i];
                int j = urls.Length;
                while (--j > -1)
                {
                    if (urls[j] == exceptionString) return false;
                }
            }

            i = blackList.MatchingAppNames.Length;
            while (--i > -1)
            {
                string matchingString = blackList.MatchingAppNames[i];
                int j = urls.Length;
                while (--j > -1)
                {
                    if (urls[j] == matchingString)
                    {
                        suspiciousAppName = urls[j];
                        return true;
                    }
                }
            }

            i = blackList.ContainingAppWordsCS.Length;
            while (--i > -1)
            {
                // Each entry is a comma-separated word set, and a string is flagged only if it
                // contains every word. For example, "fake,gps" flags "x.fakegps.y" but not
                // "x.fake.y".
                string[] tempSplit = blackList.ContainingAppWordsCS[i].Split(",".ToCharArray());
                int j = urls.Length;
                while (--j > -1)
                {
                    string containString = urls[j];
                    int succes = 0;
                    int k = tempSplit.Length;
                    while (--k > -1)
                    {
                        if (containString.Contains(tempSplit[k]))
                        {
                            succes++;
                        }
                    }
                    if (succes == tempSplit.Length)
                    {
                        suspiciousAppName = containString;
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
