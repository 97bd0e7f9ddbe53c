/*
 * Builds the fixed catalogue of achievements and their display data that AchievementManager reads.
 * Each Achievement pairs a name with SubAchievement objectives. AchievementManager passes each
 * objective's type and parameter array to ObjectiveInterpreter.objectiveAchieved and marks the
 * achievement completed only when every objective scores at least 1, then reports its actionName
 * to ScoreManager. The second list holds texts, sprite names, numbers and identifiers in parallel
 * arrays, one slot per tier, and includes badges that have no rule here. Both lists are filled
 * only in the constructor, and the class itself never modifies them later.
 */
using System.Collections.Generic;

/// <summary>
/// Has no methods, so all content exists as soon as an instance is constructed; AchievementManager
/// builds one in its own constructor before syncing saved completions.
/// </summary>
public class AchievementContent
{
    /// <summary>
    /// Rule-based achievements. AchievementManager scans this list on every autoCheckInvoke, skips
    /// entries already flagged completed, and flips the flag on the others once all their
    /// objectives are met.
    /// </summary>
    public List<Achievement> achievements;
    /// <summary>
    /// Display data keyed by name. It has more entries than the rule list, so a visual entry does
    /// not imply an automatic check exists for it.
    /// </summary>
    public List<AchievementVisualData> achievementVisuals;

    public AchievementContent()
    {
        // Built in a local list and only assigned to the field at the end, so the field is never
        // seen half-filled.
        List<Achievement> achievementList = new List<Achievement>();
        // The objectives of one achievement are combined with AND. With three of the four airports
        // owned, one hasAirport objective scores below 1, checkAchievementItem returns false, and
        // the achievement stays open until a later check. Each airport gets its own SubAchievement
        // rather than sharing one parameter array. In every entry the first and last strings are
        // identical, so matching saved completions by either one yields the same name.
        achievementList.Add(new Achievement("beachParty", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"AUA"}), new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"CUR"}), 
                                                                                   new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"LIS"}), new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"RIO"}), 
                                                                                   new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{1986})}, "beachParty"));
        // For hasAirplanesBought, the parameter array holds a model code string followed by an int
        // count.
        achievementList.Add(new Achievement("birdWatcher", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasAirplanesBought, new object[]{"DC8", 5}), 
                                                                                   new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{1961})}, "birdWatcher"));
        // Has a single objective, so it completes as soon as that one objective scores 1 or more.
        achievementList.Add(new Achievement("flyboyConst", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasAirplanesBought, new object[]{"L1049", 1})}, "flyboyConst"));
        achievementList.Add(new Achievement("flyboy747", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasAirplanesBought, new object[]{"B747", 1}), 
                                                                                   new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{1961})}, "flyboy747"));
        // Takes a single int parameter, unlike the airport and airplane objectives that take a
        // string first.
        achievementList.Add(new Achievement("locomotive", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasNumberOfPlanesOnAConnection, new object[]{5})}, "locomotive"));
        // Lists airports only, with no achievedYear objective, so no year condition applies here.
        achievementList.Add(new Achievement("tourjour", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"PAR"}), 
                                                                                   new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"ROM"}), new SubAchievement(PlayerObjectiveType.hasAirport, new object[]{"VIE"})}, "tourjour"));
        // For hasBuilding, the first parameter is an array of entity types rather than a single
        // value, followed by an int count. This allows more than one building type to be passed,
        // although only one is listed here.
        achievementList.Add(new Achievement("burger", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.hasBuilding, new object[]{new AirportEntityType[]{AirportEntityType.restaurant}, 5})}, "burger"));
        // A lone achievedYear objective. The year sits alone in its parameter array.
        achievementList.Add(new Achievement("future", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{2013})}, "future"));
        achievementList.Add(new Achievement("crusher", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{1995})}, "crusher"));
        // Objective order inside the array does not change the outcome, because
        // checkAchievementItem returns false at the first objective below 1 and true only after
        // all of them pass.
        achievementList.Add(new Achievement("radarLove", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.achievedYear, new object[]{1955}), 
                                                                                   new SubAchievement(PlayerObjectiveType.hasBuilding, new object[]{new AirportEntityType[]{AirportEntityType.controlTowerRadarExpansion}, 5})}, "radarLove"));
        // The two ints are passed through unchanged to ObjectiveInterpreter, which decides how to
        // read them.
        achievementList.Add(new Achievement("nightOwl", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.playedBetween, new object[]{2, 5})}, "nightOwl"));
        // Mixes an enum value and an int in one object array; the interpreter must unpack them by
        // position.
        achievementList.Add(new Achievement("pleaser", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.connectionsWithHappyness, new object[]{HappinessClassification.happy, 0})}, "pleaser"));
        // Two ints passed in the same way as for playedBetween.
        achievementList.Add(new Achievement("raltavelBirthday", new SubAchievement[]{new SubAchievement(PlayerObjectiveType.playedOnDate, new object[]{7, 10})}, "raltavelBirthday"));
        // Publishes the finished list to the field.
        achievements = achievementList;

        // Each entry takes seven arrays in a fixed order: titles, texts for the unlocked state,
        // texts for the locked state, unlocked sprite names, locked sprite names, ints, and
        // identifier strings. Within one entry, every array has the same length, one slot per
        // tier.
        List<AchievementVisualData> visuals = new List<AchievementVisualData>();
        // Texts are resolved through DictionaryDeserializer.GetText while the constructor runs, so
        // the arrays store the returned strings, not the lookup keys.
        visuals.Add(new AchievementVisualData("beachParty", new string[]{DictionaryDeserializer.GetText("Achievement_beachPartyTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_beachPartyHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_beachPartyLocked1", true)}, new string[]{"badges_beachparty"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"B6C0D818-D3BA-4F72-8544-30D42080B596"}));
        visuals.Add(new AchievementVisualData("birdWatcher", new string[]{DictionaryDeserializer.GetText("Achievement_birdWatcherTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_birdWatcherHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_birdWatcherLocked1", true)}, new string[]{"badges_birdwachter"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"420B4E25-E22F-4847-9753-CC328149A0F8"}));
        visuals.Add(new AchievementVisualData("flyboyConst", new string[]{DictionaryDeserializer.GetText("Achievement_flyboyConstTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_flyboyConstHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_flyboyConstLocked1", true)}, new string[]{"badges_superconstellation"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"41FDA84E-7AC7-48F0-AB46-A8423BFAB793"}));
        visuals.Add(new AchievementVisualData("flyboy747", new string[]{DictionaryDeserializer.GetText("Achievement_flyboy747Title1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_flyboy747Have1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_flyboy747Locked1", true)}, new string[]{"badges_jumbojet"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"68A01052-E670-4A9D-AA21-99FD9DC67387"}));
        visuals.Add(new AchievementVisualData("locomotive", new string[]{DictionaryDeserializer.GetText("Achievement_locomotiveTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_locomotiveHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_locomotiveLocked1", true)}, new string[]{"badges_locomotive"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"936CD736-C9CE-4595-B744-7D88DBE4EBF1"}));
        visuals.Add(new AchievementVisualData("tourjour", new string[]{DictionaryDeserializer.GetText("Achievement_tourjourTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_tourjourHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_tourjourLocked1", true)}, new string[]{"badges_tourlamour"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"792CC5DF-A793-45F3-9EC0-1D92806817EA"}));
        visuals.Add(new AchievementVisualData("burger", new string[]{DictionaryDeserializer.GetText("Achievement_burgerTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_burgerHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_burgerLocked1", true)}, new string[]{"badges_burgerqueen"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"55E72EB2-29A6-4AB5-85A0-EFC6D7429B07"}));
        visuals.Add(new AchievementVisualData("future", new string[]{DictionaryDeserializer.GetText("Achievement_futureTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_futureHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_futureLocked1", true)}, new string[]{"Badge_Area_Futureage"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"A05FCE44-692D-43FE-95C0-A877DC3BC894"}));
        visuals.Add(new AchievementVisualData("crusher", new string[]{DictionaryDeserializer.GetText("Achievement_crusherTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_crusherHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_crusherLocked1", true)}, new string[]{"badges_hurricanecrusher"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"D9271B95-3947-4A8F-B01A-2789616D2A05"}));
        visuals.Add(new AchievementVisualData("radarLove", new string[]{DictionaryDeserializer.GetText("Achievement_radarLoveTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_radarLoveHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_radarLoveLocked1", true)}, new string[]{"badges_radarlove"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"5C608F99-5361-4130-969C-A6E062BCEFEC"}));
        visuals.Add(new AchievementVisualData("nightOwl", new string[]{DictionaryDeserializer.GetText("Achievement_nightOwlTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_nightOwlHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_nightOwlLocked1", true)}, new string[]{"badges_nightowl"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"9F52F57C-0B6F-404E-BECD-8872282D9A76"}));
        // The list order differs from the rule list, since pleaser comes after redEye here.
        // Pairing a visual with its rule must therefore go by name, not by index.
        visuals.Add(new AchievementVisualData("raltavelBirthday", new string[]{DictionaryDeserializer.GetText("Achievement_raltavelBirthdayTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_raltavelBirthdayHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_raltavelBirthdayLocked1", true)}, new string[]{"badge_birthdaybash"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"B3381840-360D-4E64-BD0B-B56AA57DC2B2"}));
        // Has no entry in the rule list. It is completed only by AchievementManager.checkPlayTime,
        // which passes the literal "redEye" to ScoreManager.completedAchievement, so that string
        // must match the name here.
        visuals.Add(new AchievementVisualData("redEye", new string[]{DictionaryDeserializer.GetText("Achievement_redEyeTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_redEyeHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_redEyeLocked1", true)}, new string[]{"badges_redeye"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"758CE525-7ADD-4099-A8E5-177710463800"}));
        // Matches the pleaser rule by name even though it sits at a different position in this
        // list.
        visuals.Add(new AchievementVisualData("pleaser", new string[]{DictionaryDeserializer.GetText("Achievement_pleaserTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_pleaserHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_pleaserLocked1", true)}, new string[]{"badges_pleaser"}, new string[]{"Special_badge_Locked"}, new int[]{1}, new string[]{"0699BD46-EA49-4608-BE67-904E1E4531C4"}));
        // Has four tiers, so every array in this entry has four slots, and slot k of each array
        // belongs to the same tier. Adding a tier means extending all seven arrays together. The
        // ints run 1 to 4 here.
        visuals.Add(new AchievementVisualData("eras_unlocked", new string[]{DictionaryDeserializer.GetText("Achievement_eras_unlockedTitle1", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedTitle2", true),
                DictionaryDeserializer.GetText("Achievement_eras_unlockedTitle3", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedTitle4", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_eras_unlockedHave1", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedHave2", true),
                DictionaryDeserializer.GetText("Achievement_eras_unlockedHave3", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedHave4", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_eras_unlockedLocked1", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedLocked2", true),
                DictionaryDeserializer.GetText("Achievement_eras_unlockedLocked3", true), DictionaryDeserializer.GetText("Achievement_eras_unlockedLocked4", true)},
                                              new string[]{"Badge_Area_Pioneerage", "Badge_Area_Globalage", "Badge_Area_Jetage", "Badge_Area_Modernage"},
                                              new string[]{"Special_badge_Locked", "Special_badge_Locked", "Special_badge_Locked", "Special_badge_Locked"}, new int[]{1, 2, 3, 4},
                                              new string[]{"EEE73BBE-E0EA-431B-A912-A60D3CEA57DA", "AE7DB58F-9732-485A-8AA2-B25C59775AF7", "4D7AB951-25C2-4F0B-8D61-531C9762A15D", "75472908-ECA4-43DE-9A0D-5233D8EE7407"}));
        // Single tier with the int 10 instead of 1. No rule in this file produces this name.
        visuals.Add(new AchievementVisualData("friends_playing", new string[]{DictionaryDeserializer.GetText("Achievement_friends_playingTitle1", true)}, new string[]{DictionaryDeserializer.GetText("Achievement_friends_playingHave1", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_friends_playingLocked1", true)}, new string[]{"badges_flyfriends"}, new string[]{"Special_badge_Locked"}, new int[]{10}, new string[]{"C92455A6-7391-427D-AE81-B51ED335B2DC"}));
        // Three tiers whose ints rise from 5 to 15 to 50. Each slot lines up with the title, text,
        // sprite and identifier at the same position.
        visuals.Add(new AchievementVisualData("in_a_row_logins", new string[]{DictionaryDeserializer.GetText("Achievement_in_a_row_loginsTitle1", true), DictionaryDeserializer.GetText("Achievement_in_a_row_loginsTitle2", true),
                DictionaryDeserializer.GetText("Achievement_in_a_row_loginsTitle3", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_in_a_row_loginsHave1", true), DictionaryDeserializer.GetText("Achievement_in_a_row_loginsHave2", true),
                DictionaryDeserializer.GetText("Achievement_in_a_row_loginsHave3", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_in_a_row_loginsLocked1", true), DictionaryDeserializer.GetText("Achievement_in_a_row_loginsLocked2", true),
                DictionaryDeserializer.GetText("Achievement_in_a_row_loginsLocked3", true)},
                                              new string[]{"badge_hooked", "badge_addicted", "badges_obsessed"},
                                              new string[]{"Special_badge_Locked", "Special_badge_Locked", "Special_badge_Locked"}, new int[]{5, 15, 50},
                                              new string[]{"5E058127-BE88-483A-8E7F-A50CDC34FA4E", "97262E28-3588-451A-A117-DD7E786D50A5", "31BD9EF2-4164-4DD2-B009-A41D50E7CC47"}));
        // Three tiers with ints 50, 100 and 500, following the same per-slot layout as the other
        // multi-tier entries.
        visuals.Add(new AchievementVisualData("hoops_cleared", new string[]{DictionaryDeserializer.GetText("Achievement_hoops_clearedTitle1", true), DictionaryDeserializer.GetText("Achievement_hoops_clearedTitle2", true),
                DictionaryDeserializer.GetText("Achievement_hoops_clearedTitle3", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_hoops_clearedHave1", true), DictionaryDeserializer.GetText("Achievement_hoops_clearedHave2", true),
                DictionaryDeserializer.GetText("Achievement_hoops_clearedHave3", true)},
                                              new string[]{DictionaryDeserializer.GetText("Achievement_hoops_clearedLocked1", true), DictionaryDeserializer.GetText("Achievement_hoops_clearedLocked2", true),
                DictionaryDeserializer.GetText("Achievement_hoops_clearedLocked3", true)},
                                              new string[]{"badges_secondofficer", "badges_firstofficer", "badges_captain"},
                                              new string[]{"Special_badge_Locked", "Special_badge_Locked", "Special_badge_Locked"}, new int[]{50, 100, 500},
                                              new string[]{"07848902-7E55-4C4B-BABF-84534CF842F1", "3E847CA2-1FFF-480A-A04A-9596FFDA21AF", "7A39BC38-12EE-45A7-BC19-F8DBC42C5B43"}));

        // Publishes the visuals only after every entry, including the multi-tier ones, has been
        // built.
        achievementVisuals = visuals;
    }
}
