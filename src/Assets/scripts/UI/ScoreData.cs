/*
 * Defines score storage and static score settings. ScoreSaveData is the serializable save record:
 * ScoreData entries, login dates, an action list and four integer buffers. Each ScoreData is keyed
 * by a type plus an identifier, which join into names like "action_airplanes_bought" and split
 * back apart. ScoreContent maps bound action names to server score settings, and
 * SyncScoreConversion lists count thresholds per action.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ScoreSaveData
{
    public List<ScoreData> scores = new List<ScoreData>();
    public string userID = "";
    public List<DateTime> loginDates = new List<DateTime>();
    public List<string> actionlist = new List<string>();
    public int passengerBuffer;
    public int moneyBuffer;
    public int hoopsBuffer;
    public int buildingBuffer;

    public static Type[] GetIncludedTypes()
    {
        // Lists the element and field types this record holds, for a serializer that is given
        // extra types.
        Type[] list = { typeof(ScoreData), typeof(ScoreDataType), typeof(DateTime) };

        return list;
    }
}
[Serializable]
public class ScoreData
{
    public ScoreDataType type;
    public string identifier;
    public int current;
    public int high;

    public ScoreData()
    {
    }

    public ScoreData(ScoreDataType type, string identifier, int currentScore, int highScore)
    {
        this.type = type;
        this.identifier = identifier;
        current = currentScore;
        high = highScore;
    }

    public static void GetTypeAndIndentifierFromActionName(string actionName, out ScoreDataType type, out string identifier)
    {
        type = ScoreDataType.none;
        identifier = "";
        // A null or empty name returns type none with an empty identifier.
        if (actionName == null || actionName == "") return;

        string[] splitActionName = actionName.Split('_');
        if (splitActionName.Length == 0) return;

        // The type text is whatever comes before the first underscore.
        string _type = splitActionName[0];

        // Replace removes every occurrence of the prefix, not just the leading one.
        // "action_airplanes_bought" gives type text "action" and identifier "airplanes_bought". A
        // name with no underscore keeps its whole text as the identifier.
        identifier = actionName.Replace(_type + "_", "");

        // An unknown prefix leaves the type as none, but the identifier still has the prefix
        // removed. For example, "foo_bar" gives none and "bar".
        ScoreDataType[] types = (ScoreDataType[])Enum.GetValues(typeof(ScoreDataType));
        foreach (ScoreDataType t in types)
        {
            if (_type == t.ToString())
            {
                type = t;
                return;
            }
        }
    }

    public string GetCompleteIdentifier()
    {
        // Reverses the split. Type action with "airplanes_bought" gives "action_airplanes_bought",
        // and type none gives the identifier alone.
        string t = (type != ScoreDataType.none ? type.ToString() + "_" : "");
        return t + identifier;
    }
}

public class ScoreContentData
{
    public ScoreDataType type;
    public string boundToAction;
    public int scoreOnServer;
    public string titleOnServer;
    public string explaination;

    public ScoreContentData(ScoreDataType type, string boundAction, int score, string title = null, string explanation = null)
    {
        this.type = type;
        boundToAction = boundAction;
        scoreOnServer = score;
        titleOnServer = title;
        this.explaination = explanation;
    }
}


/// <summary>
/// Keys carry the "action_" prefix that GetCompleteIdentifier adds for action scores. Each array
/// lists ascending counts; passengers flown, for example, has 1, 10, 100, 1000 and 10000.
/// </summary>
public class SyncScoreConversion
{
    /// <summary>
    /// the action name in Score Data, and an array of score number to give extra points per number of action    
    /// </summary>
    public static Dictionary<string, int[]> Table = new Dictionary<string, int[]>()
    {
        {"action_airports_bought", new int[]{1,10,100,1000}},
        {"action_airplanes_bought", new int[]{1,10,100,1000}},
        {"action_years_unlocked", new int[]{1,10}},
        {"action_buildings_bought", new int[]{1,10,100,1000}},
        {"action_connections_made", new int[]{1,10,100}},
        {"action_passengers_flown", new int[]{1,10,100,1000,10000}}
    };
}

public class ScoreContent
{
    public static string SCORES_CHECKIN = "bleu_square_checkin";
    public static string SCORES_BADGE = "badges_received";

    /// <summary>
    /// Each entry is keyed by the same string as its bound action, and scoreOnServer is either 1 or
    /// 60. Titles come from DictionaryDeserializer.GetText once, when the class is first
    /// initialised, so later text changes are not reflected.
    /// </summary>
    public static Dictionary<string, ScoreContentData> scoresDataTable = new Dictionary<string, ScoreContentData>()
    {
        {"airplanes_bought", new ScoreContentData(ScoreDataType.action, "airplanes_bought",1, DictionaryDeserializer.GetText("AirplanesBought"), null)},
        {"airports_bought", new ScoreContentData(ScoreDataType.action, "airports_bought",1, DictionaryDeserializer.GetText("AirportsBought"), null)},
        {SCORES_BADGE, new ScoreContentData(ScoreDataType.badge, SCORES_BADGE, 60, DictionaryDeserializer.GetText("BadgesReceived"), null)},
        {SCORES_CHECKIN, new ScoreContentData(ScoreDataType.checkin, SCORES_CHECKIN, 60, null, null)},
        {"buildings_bought", new ScoreContentData(ScoreDataType.action, "buildings_bought",1, DictionaryDeserializer.GetText("BuildingsBought"), null)},
        {"connections_made", new ScoreContentData(ScoreDataType.action, "connections_made",1, DictionaryDeserializer.GetText("ConnectionsMade"), null)},
        {"credits_earned", new ScoreContentData(ScoreDataType.action, "credits_earned",1, null, null)},
        {"eras_unlocked", new ScoreContentData(ScoreDataType.action, "eras_unlocked",60, DictionaryDeserializer.GetText("ErasUnlocked"), null)},
        {"friends_playing", new ScoreContentData(ScoreDataType.action, "friends_playing",60, null, null)},
        {"hoops_cleared", new ScoreContentData(ScoreDataType.action, "hoops_cleared",60, null, null)},
        {"in_a_row_logins", new ScoreContentData(ScoreDataType.action, "in_a_row_logins",60, null, null)},
        {"passengers_flown", new ScoreContentData(ScoreDataType.action, "passengers_flown",1, DictionaryDeserializer.GetText("PassengersFlown"), null)},
        {"years_unlocked", new ScoreContentData(ScoreDataType.action, "years_unlocked",1, DictionaryDeserializer.GetText("YearsUnlocked"), null)}
    };

    /// <summary>
    /// Returns null when the key has no entry. A null key throws ArgumentNullException from
    /// ContainsKey.
    /// </summary>
    public static ScoreContentData GetScoreContentDataByBoundAction(string key)
    {
        if (scoresDataTable.ContainsKey(key))
        {
            return scoresDataTable[key];
        }
        return null;
    }
}
