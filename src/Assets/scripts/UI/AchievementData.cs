/*
 * Holds the display data for one achievement: parallel arrays of titles, descriptions, pictures,
 * point ranks and online image references. The constructor stores each array as given, except that
 * five area badge picture names get an image suffix appended.
 */
using System;
using UnityEngine;

public class AchievementVisualData
{
    public string id;
    public string[] titles;
    public string[] completedDescriptions;
    public string[] uncompletedDescriptions;
    public string[] completedPictures;
    public string[] uncompletedPictures;
    public int[] ranksByPoints;
    public string[] onlineImage;

    public AchievementVisualData(string identifier, string[] title, string[] descriptUnlocked, string[] descriptLocked, string[] pics,string[] notPics, int[] points, string[] imageReference)
    {
        id = identifier;
        titles = title;
        completedDescriptions = descriptUnlocked;
        completedPictures = pics;
        if (completedPictures != null)
        {
            int count = completedPictures.Length;
            for (int i = 0; i < count; i++)
            {
                string pic = completedPictures[i];
                // The suffix is written back into the passed array, so the caller's array changes
                // too. Every entry must be non-null, because Equals is called on it.
                if (pic.Equals("Badge_Area_Futureage") || pic.Equals("Badge_Area_Globalage") || pic.Equals("Badge_Area_Jetage") || pic.Equals("Badge_Area_Modernage") || pic.Equals("Badge_Area_Pioneerage"))
                {
                        completedPictures[i] = pic + DictionaryDeserializer.GetImageSuffix();
                }
            }
        }
        uncompletedPictures = notPics;
        ranksByPoints = points;
        uncompletedDescriptions = descriptLocked;
        onlineImage = imageReference;
    }
}
