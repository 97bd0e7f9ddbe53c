/*
 * Builds the game's fixed objective content in code: a standalone bankruptcy objective and a chain
 * of 91 timeline objectives. Each objective is made of one or more sub-goals, whose check
 * parameters are passed as untyped object arrays, together with a reward, decoration art and
 * weather settings. For each entry the constructor fills a fresh `sub` list, sets `objID` and
 * `nextObjID`, and passes them to an Objective that is appended to one list. The next-ID arrays
 * link every entry to the one built after it, and the last entry ends the chain with an empty
 * array. Sprites come from AMCore.Instance, so that object must be ready first. PrintObjContent
 * then walks the finished list and logs its texts as semicolon-separated key lines.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds data only: both public fields are filled by the constructor and nothing here changes them
/// afterwards.
/// </summary>
public class ObjectiveContent
{
    /// <summary>
    /// Built in the constructor but never added to `objectives`. That keeps it out of the ID chain
    /// and out of the loop in PrintObjContent.
    /// </summary>
    public Objective bankruptcy;
    /// <summary>
    /// Receives the single list built in the constructor. Its order matches the order of the Add
    /// calls, so entry n's next ID names entry n+1. It holds all 91 chain entries, including those
    /// under the ERA 2 region.
    /// </summary>
    public List<Objective> objectives;

    /// <summary>
    /// Builds everything eagerly and takes no arguments. Each block reads
    /// AMCore.Instance.libraries.interfaceGUI for sprite and icon references, so that chain of
    /// members must already be set up when this object is created. Otherwise the member access
    /// throws before any entry is added.
    /// </summary>
    public ObjectiveContent()
    {

        int rewardCredits;

        // ID of the entry being built. Every block assigns it on its first line, before the
        // Objective call reads it, so a value never carries over from the block above.
        int objID;
        // ID written into the current entry's next-ID array. Throughout this constructor it equals
        // the `objID` of the very next block, which is what links the entries into one ordered
        // chain.
        int nextObjID;
        // Reused name for each entry's sub-goal list. Every block assigns a new List rather than
        // clearing the old one, so later Add calls never touch a list already passed to an earlier
        // Objective.
        List<SubObjective> sub;

        #region OBJECTIVE BANKRUPTCY

        // First list handed out. The bankruptcy entry gets its own instance here, just as every
        // chain entry does below.
        sub = new List<SubObjective>();
        // The only use of hasCreditsIsBigger in this list. Its parameter array holds the single
        // boxed int 0 as the bound. Because the array is object[], the compiler cannot check that
        // this element is an int; a wrong type or count would only show up when the value is read
        // at run time.
        sub.Add(new SubObjective(false, "Get out of bankruptcy", PlayerObjectiveType.hasCreditsIsBigger, new object[] { 0, }, 1, "Your airline went bankrupt! To get out of bankuptcy, sell some of your airplanes or buildings."));
        // Unlike every chain entry, this one has ID 0 and unlocked rank 0, and every flag is
        // false, including has timeline. It also passes null where chain entries pass a next-ID
        // array, so no chain entry links to it or from it. Good weather with a null airport list
        // and a false highlight is the same trio that every good-weather entry passes.
        bankruptcy = new Objective(0, //ID
                                        0, //Unlocked rank
                                        sub, //Subobjectives
                                        0, //Reward credits
                                        "You went bankrupt.", //Title
                                        "Sell airplanes or buildings to get out of bankruptcy.", //Description
                                        null,
                                        null, //Benchmark
                                        null,
                                        null,
                                        null,  //Era
                                        null,  //Era description
                                        null,
                                        false, //Has timeline
                                        false, //Has history        
                                        false, //Quick done           
                                        false, //Unlocked by default        
                                        false, //Call back                                
                                        null, //Req obj
                                        null, //Reward
                                        null, //Special features
                                        null, //Special progress
                                        null, //Special techtree
                                        null, //Techtree decorations
                                        WeatherCondition.good, //Visual weather
                                        null, // Visual affected airports
                                        false //Highlight target airports
                                    );

        #endregion


        #region ERA 1 OBJECTIVES



        #region OBJECTIVE 1


        // The chain starts at 19190. The step to 19191 is the only step of one; 19191 to 19200 is
        // nine, and almost every later step is ten. A new entry needs an unused ID, and the block
        // before it must set its `nextObjID` to that ID.
        objID = 19190;
        nextObjID = 19191;
        rewardCredits = 500;

        // Despite the name, this list receives every chain entry, including those in the ERA 2
        // region, and becomes `objectives` at the end of the constructor.
        List<Objective> era1Objectives = era1Objectives = new List<Objective>();

        // Fresh list for entry 19190. It gets two sub-goals, which are stored in the order of
        // these Add calls.
        sub = new List<SubObjective>();


        // hasClickedAdvisor takes a one-element array with the advisor number, here 1. The int
        // after the array is also 1. The long string after that is the dialogue text, and its \n\n
        // pairs stay in the data as real newlines until PrintObjContent escapes them.
        sub.Add(new SubObjective(false, "See what the airport advisor has to say", PlayerObjectiveType.hasClickedAdvisor, new object[] { 1 }, 1, "Hi and welcome to Aviation Empire. I'm your airport advisor. \n\nIn the game you will manage your airline, its airports and your flight network. I will help you with all airport-related matters. \n\nNow tap anywhere to see what my colleague has to say."));

        // Same type with advisor number 2 and int 2. The text ends mid-sentence at "like so: ",
        // and the call then passes the about_advisor sprite as an extra argument.
        sub.Add(new SubObjective(false, "See what the airplane advisor has to say", PlayerObjectiveType.hasClickedAdvisor, new object[] { 2 }, 2, "Hi, I'm your airplane advisor. In the game you can buy aircraft to connect airports and create a global network. I will teach you about managing your network and fleet. \n\nIf my colleague or I have information for you, our icon will be shown next to the checklist like so: ", AMCore.Instance.libraries.interfaceGUI.about_advisor));

        // Entry 19190 has unlocked rank 0, while every other chain entry passes a nonzero rank. It
        // is the only entry with the callback flag set to true. Its reward is the airplane code
        // "DH9B", the same string entry 19210 counts, so both literals must stay identical. The
        // decoration pairs an airplane reward with the unlock_new_age_pioneer icon at (-30, 0),
        // the one airplane reward here that does not use unlock_new_plane.
        era1Objectives.Add(new Objective(objID, //ID
                                        0, //Unlocked rank
                                        sub, //Subobjectives
                                        1919, //Reward credits
                                        "Welcome to Aviation Empire! Meet your advisors.", //Title
                                        "This is the timeline screen. It is now at 1918, the start of your airline. You can check your past and future achievements in the timeline. As your airline grows, you progress in the timeline. For each completed objective, you receive rewards and unlock new content. Close the timeline to continue.",//Description
                                        AMCore.Instance.libraries.interfaceGUI.tutorial_RALTAVEL_logo,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "12 September 1919",
                                        "Queen Wilhelmina awards RALTAVEL - then still under establishment - the designation 'Royal'.",
                                        null,
                                        true,//Has timeline
                                        false,//Has history
                                        false,  //Quick done 
                                        true, //Unlocked by default
                                        true, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "DH9B"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1919_photo1, new Vector2(-70, 70), -4f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_age_pioneer }, new Vector2[] { new Vector2(-30, 0) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 2


        // Entry 19191 links on to 19200, a step of nine.
        objID = 19191;
        nextObjID = 19200;
        rewardCredits = 600;

        sub = new List<SubObjective>();


        // Passes null and then a HelpArrow("advisorButton1", 30, 50, true) after the sprite. The
        // two sub-goals of this entry are the only ones in the list that pass a HelpArrow.
        sub.Add(new SubObjective(false, "See what the airport advisor has to say", PlayerObjectiveType.hasClickedAdvisor, new object[] { 1 }, 1, "You can navigate around the globe simply by using your fingers. Swipe and pinch to rotate and zoom. Tap on airplanes (once you have them), connections and airports to select them. A selected item is highlighted at the bottom of the list, together with its properties. You can also use the bottom listing to navigate through your items.", AMCore.Instance.libraries.interfaceGUI.about_buttons, null, new HelpArrow("advisorButton1",30,50,true)));

        // Mirrors the call above with advisor number 2 and "advisorButton2". The numbers 30, 50
        // and true are the same in both arrows.
        sub.Add(new SubObjective(false, "See what the airplane advisor has to say", PlayerObjectiveType.hasClickedAdvisor, new object[] { 2 }, 2, "The top of the screen is reserved to show your game progression. On the left you can see your income.\nOnce you complete an objective, you will progress to the next year, unlocking rewards.\n\nHave fun playing Aviation Empire, here's a starting budget!", AMCore.Instance.libraries.interfaceGUI.about_interface, null, new HelpArrow("advisorButton2", 30, 50, true)));

        // One of three chain entries, with 19210 and 19220, that pass quick done true and unlocked
        // by default false. It is the only one that passes the logo sprite in the thirteenth slot;
        // entry 19190 passed the same sprite in the seventh slot and left the thirteenth null. The
        // credits reward is the string "20000", not an int, so the compiler would accept a
        // non-numeric amount.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1919, //Reward credits
                                        "Learn about the interface from the advisors", //Title
                                        "The game contains numerous interfaces. Some you will use often, some less. Your advisors will point out a few of the most important functions.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "October 1919",
                                        "Official establishment of the Westwind Aviation Company (RALTAVEL).",  //Era description  
                                        AMCore.Instance.libraries.interfaceGUI.tutorial_RALTAVEL_logo,
                                        true,//Has timeline
                                        false,//Has history
                                        true,//Quick done 
                                        false, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "20000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1919_photo2, new Vector2(0, 0), 0, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 3

        // From here on the chain mostly advances by ten: 19200 links to 19210.
        objID = 19200;
        nextObjID = 19210;
        rewardCredits = 700;

        sub = new List<SubObjective>();
        // hasAirplanesBought takes an airplane selector and a count. Here the selector is the
        // literal "all", where entry 19470 passes the model code "DC6". The trailing
        // "Inventory_Left_Open" string also appears in the next call and in entries 19210 and
        // 19240.
        sub.Add(new SubObjective(false, "Buy an airplane", PlayerObjectiveType.hasAirplanesBought, new object[] { "all", 1 }, 2, "To purchase an airplane, tap the inventory button, and select \'airplanes\'. Choose an airplane and tap the shopping cart button to buy it.", AMCore.Instance.libraries.interfaceGUI.about_shop, "Inventory_Left_Open"));
        // hasConnectionFromTo takes an ObjectiveConnectionsType followed by two airport codes. The
        // task text names London first, but the array lists "AMS" before "LON". Entries 19240 and
        // 19480 also put "AMS" first, so new entries of this type should keep that order.
        sub.Add(new SubObjective(false, "Create a flight from London to Amsterdam", PlayerObjectiveType.hasConnectionFromTo, new object[] { ObjectiveConnectionsType.all, "AMS", "LON" }, 2, "Go to your inventory and find the airplane you just bought. It should now show in the top right corner of the card with the unused airplanes. Tap on the \'Use\' button and follow the instructions to create a connection.", AMCore.Instance.libraries.interfaceGUI.about_airplane_list, "Inventory_Left_Open"));

        // Entry 19200 is unlocked by default and not quick done. Its one reward is credits "5000",
        // the amount used most often across the chain.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1920, //Reward credits
                                        "Learn about buying and using airplanes", //Title
                                        "RALTAVEL, one of the oldest airlines in the world, has just been founded. The airline owns 5 airplanes and has a route between Amsterdam and London. Let's get those airplanes in the air! ",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "17 May 1920",
                                        "First RALTAVEL flight. Pilot Jerry Shaw flies from London to Schiphol Airport in a leased De Havilland DH-16.",  //Era description    
                                        null,
                                        true,//Has timeline
                                        false,//Has history
                                        false, //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1920_photo, new Vector2(0, 0), -5, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));

        #endregion


        #region OBJECTIVE 4

        // Entry 19210 links to 19220.
        objID = 19210;
        nextObjID = 19220;
        rewardCredits = 800;

        sub = new List<SubObjective>();
        // hasAirplanesTotal, used only here, takes a model code and a count: four airplanes with
        // code "DH9B". That code is the airplane reward of entry 19190, so renaming it in one
        // place would leave the other pointing at a different model string.
        sub.Add(new SubObjective(false, "Own 4 De Havilland airplanes", PlayerObjectiveType.hasAirplanesTotal, new object[] {"DH9B", 4}, 2, "To purchase airplanes, tap on the inventory button. Once in the airplane inventory, purchase a airplane.", AMCore.Instance.libraries.interfaceGUI.about_shop, "Inventory_Left_Open"));
        // hasMultipleConnectionsFromTo puts two codes and a count (4) in its array, with no
        // ObjectiveConnectionsType element first. The parameter layout therefore differs from
        // hasConnectionFromTo even though both name a pair of airports.
        sub.Add(new SubObjective(false, "Use the airplanes for 4 flights from London to Amsterdam", PlayerObjectiveType.hasMultipleConnectionsFromTo, new object[] { "AMS", "LON", 4 }, 2, "Go to your inventory and find the airplane you just bought. It should now show in the top right corner of the card with the unused airplanes. Tap on the \'Use\' button and follow the instructions to create a connection.", AMCore.Instance.libraries.interfaceGUI.about_airplane_list, "Inventory_Left_Open"));

        // Second of the three entries with quick done true and unlocked by default false. Its
        // decoration is offset (0, 20) and rotated -2.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1921, //Reward credits
                                        "Own and use 4 airplanes", //Title
                                        "Those classic planes are a bit small, but bigger and better ones will become available soon!",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "May 1921", //Era
                                        "RALTAVEL opens its first passenger office on Leidseplein in Amsterdam.",  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        true,  //Quick done
                                        false, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1921_photo, new Vector2(0, 20), -2f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 5

        // Entry 19220 links to 19230.
        objID = 19220;
        nextObjID = 19230;
        rewardCredits = 900;

        sub = new List<SubObjective>();
        // hasCreditsEarned takes a single int target. 100 is the smallest in the chain; later
        // entries pass 1000, 2500, 7500 and up to 1000000. The targets do not only rise, since
        // entry 19980 drops back to 250000 after entry 19960 asked for 500000.
        sub.Add(new SubObjective(false,"Earn 100 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 100 }, 2, "You receive money every time a plane lands. Notice how your income grows over time. Also note the income icon that appears. A green income icon indicates that your connection is becoming more profitable.", AMCore.Instance.libraries.interfaceGUI.about_income));

        // Last of the three quick-done entries that are not unlocked by default. From entry 19230
        // on, every chain entry passes quick done false and unlocked by default true.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1922, //Reward credits
                                        "Earn 100 credits", //Title
                                        "You will need to understand how to make money. It's simple: every time an aircraft takes off, you receive money for every passenger on board. But when an airplane lands, you lose the money that is paid automatically for refuelling and maintenance.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "1922",
                                        "RALTAVEL completes its first 1 million flight kilometres.",  //Era description  
                                        null,
                                        true,//Has timeline
                                        false, //Has history
                                        true,//Quick done 
                                        false, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1922, new Vector2(53, 40), 6.5f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion


        #region OBJECTIVE 6

        // Entry 19230 links to 19240.
        objID = 19230;
        nextObjID = 19240;
        rewardCredits = 1000;

        sub = new List<SubObjective>();
        // hasAirport takes one airport code. "PAR" here is the same code entry 19240 connects to
        // "AMS" and entry 19250 routes through, so all three literals must match.
        sub.Add(new SubObjective(false, "Purchase landing rights to Paris", PlayerObjectiveType.hasAirport, new object[] { "PAR"}, 2, "In the bottom right corner, you can tap on the inventory button. Here you can buy airplanes and landing rights to destinations. Choose destinations and purchase landing rights to Paris.", AMCore.Instance.libraries.interfaceGUI.about_shop));

        // Both era slots are null here, as in many later entries. The Reward array has no trailing
        // comma, while most entries add one; C# accepts both forms and builds the same one-element
        // array.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1923, //Reward credits
                                        "Learn about selling credits", //Title
                                        "Passengers will want more options as air travel becomes more popular. You can buy landing rights to new airports in your inventory.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000") }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1923, new Vector2(-20, 0), -3f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 7

        // Entry 19240 links to 19250.
        objID = 19240;
        nextObjID = 19250;
        rewardCredits = 1250;

        sub = new List<SubObjective>();
        // Second hasConnectionFromTo, again with ObjectiveConnectionsType.all and "AMS" first, now
        // paired with "PAR" from the previous entry's landing-rights goal.
        sub.Add(new SubObjective(false, "Create a flight between Paris and Amsterdam", PlayerObjectiveType.hasConnectionFromTo, new object[] { ObjectiveConnectionsType.all, "AMS", "PAR" }, 2, "Notice that airplane cards contain a number of icons. They indicate a plane\'s passenger capacity, profitability, weather status, maintenance status and luxury value.", AMCore.Instance.libraries.interfaceGUI.about_airplane, "Inventory_Left_Open"));

        // Airplane reward "FVII" paired with the unlock_new_plane icon at (-50, 150). Every
        // airplane reward after entry 19190 uses that same icon string, so a new airplane unlock
        // should pass it too.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1924, //Reward credits
                                        "Expand your network", //Title
                                        "By adding more destinations, RALTAVEL became a genuine airline. By 1926, it was offering flights to Amsterdam, Rotterdam, Brussels, Paris, London, Bremen, Copenhagen and Malmö. In 1924, RALTAVEL introduced the Fokker F.VII. The Fokker F.VII was used by many airline pioneers and for the first flights to Indonesia from Amsterdam.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                       "1 October 1924",
                                       "RALTAVEL commences its first intercontinental flight. Route: Amsterdam-Batavia (colonial Jakarta). Aircraft: Fokker F-VII.",  //Era description
                                        null,
                                        true,//Has timeline
                                        false,//Has history    
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "FVII"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_fokker_VII, new Vector2(0, 0), 1f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 150) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion


        #region OBJECTIVE 8

        // Entry 19250 links to 19260.
        objID = 19250;
        nextObjID = 19260;
        rewardCredits = 1500;

        sub = new List<SubObjective>();
        // hasConnectionBetween takes a list of airport codes with no ObjectiveConnectionsType and
        // no count. Here it has three codes; entry 19470 passes only two, so the array length
        // varies for this type.
        sub.Add(new SubObjective(false, "Create a flight between Paris, London and Amsterdam", PlayerObjectiveType.hasConnectionBetween, new object[] { "PAR", "LON", "AMS"}, 2, "You can create a more complex route by allocating a plane to more than 2 destinations. Tap on the airplane card to view more detailed information about the route.", AMCore.Instance.libraries.interfaceGUI.about_flightcard));

        // The reward here is an airport, code "CPH", rather than credits or a plane. The
        // decoration pairs it with the unlock_new_location icon at (-30, -20), the pairing entry
        // 19300 repeats for its airport reward.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1925, //Reward credits
                                        "Manage multiple destinations", //Title
                                        "Airplanes are valuable assets that must be managed wisely. By connecting 3 or more airports, you can offer multiple connections with 1 airplane.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airport, "CPH"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1925, new Vector2(0, 20), -2f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_location }, new Vector2[] { new Vector2(-30, -20) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 9

        // Entry 19260 links to 19270.
        objID = 19260;
        nextObjID = 19270;
        rewardCredits = 1750;

        sub = new List<SubObjective>();
        // hasZoomedIn takes one airport code. The trailing comma after "AMS" still yields a
        // one-element array. The int 1 and the long text follow, as in most tutorial sub-goals.
        sub.Add(new SubObjective(false, "Zoom in on Amsterdam", PlayerObjectiveType.hasZoomedIn, new object[] { "AMS", }, 1, "If you try to make a new connection from Amsterdam, you will get the message \'No gates available\'. Let\'s build some! Tap on the zoom button while Amsterdam is selected.", AMCore.Instance.libraries.interfaceGUI.about_zooming));
        // hasBuilding takes an array of accepted AirportEntityType values, a count and,
        // optionally, an airport code. The count is 2 although the task asks for one terminal: the
        // advisor text says a terminal already stands at the airport, so 2 means the existing one
        // plus one new. Both old and modern terminal types are listed.
        sub.Add(new SubObjective(false, "Build a terminal", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalOld, AirportEntityType.terminalModern }, 2, "AMS" }, 1, "This is your airport view. Notice that there\'s already a terminal, 2 gates, an air traffic control tower and a runway. Select a terminal in the inventory at the bottom and use it once purchased. If you like, you can move it around by dragging it.", AMCore.Instance.libraries.interfaceGUI.about_building));
        // Same layout with a count of 4. The advisor text in the previous call says 2 gates
        // already exist, so asking for 2 more gives 4. Old and modern gate types are both
        // accepted.
        sub.Add(new SubObjective(false, "Build 2 gates", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalGateOld, AirportEntityType.terminalGateModern }, 4, "AMS" }, 1, "A terminal needs gates. Select the gates from your inventory and buy some or tap on the terminal and then one the upgrade button to select a gate. Now build 2 gates.", AMCore.Instance.libraries.interfaceGUI.about_upgrade));
        // Three sub-goals, listed in the order the texts walk through them: zoom in, build the
        // terminal, then add gates to it.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1926, //Reward credits
                                        "Learn about terminals and gates", //Title
                                        "Your airports are running out of capacity. You will need to build more terminals and gates to accommodate more connections.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description 
                                        null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1926, new Vector2(0, 60), 5, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion


        #region OBJECTIVE 10

        // Entry 19270 links to 19280.
        objID = 19270;
        nextObjID = 19280;
        rewardCredits = 2000;

        sub = new List<SubObjective>();
        // Repeats the "AMS" zoom goal of the previous entry, but the call stops at the int 0, with
        // no advisor text or sprite. The constructor's remaining parameters are left to whatever
        // it supplies for them.
        sub.Add(new SubObjective(false, "Zoom in on Amsterdam", PlayerObjectiveType.hasZoomedIn, new object[] { "AMS", }, 0));
        // Count 1 at "AMS" across three runway types: tarmac and both reinforced kinds. Entry
        // 19300 passes the same three types with count 2, asking for a second one.
        sub.Add(new SubObjective(false, "Select and build an extra tarmac runway", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.runwayTarmac, AirportEntityType.runwayReinforced, AirportEntityType.runwayReinforcedLong }, 1, "AMS" }, 1, "Select the tarmac runway and notice that there is an icon of a runway next to it. This means this building adds extra capacity to your airport. You need this to prevent delays..", AMCore.Instance.libraries.interfaceGUI.about_capacity));
        // hasAirportWith here carries only the type array, with no count, flag or airport code.
        // The task text applies it to all owned airports. Later entries extend the layout with a
        // count and sometimes a trailing true.
        sub.Add(new SubObjective(false, "Build a tarmac runway at all your airports", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.runwayTarmac, AirportEntityType.runwayReinforced, AirportEntityType.runwayReinforcedLong } }, 1, "If you want to be able to accommodate bigger airplanes, you will need tarmac runways at every airport.", AMCore.Instance.libraries.interfaceGUI.about_capacity));
        // Airplane reward "FVIII" with the unlock_new_plane icon at (-50, 0). The inline labels of
        // the ninth to eleventh slots sit one line off from other entries, but every slot from the
        // seventh to the thirteenth is null here anyway.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1927, //Reward credits
                                        "Learn about capacity", //Title
                                        "Upgrade your airport by adding buildings. Larger and more modern buildings will become available over time.",//Description
                                        null,
                                        null,//Benchmark
                                        null, //Era
                                        null,
                                        null,  //Era description 
                                        null,
                                        null,
                                        true,//Has timeline
                                        false,//Has history
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "FVIII"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_fokker_VIII, new Vector2(0, 20), -9f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 0) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 11

        // Entry 19280 links to 19290.
        objID = 19280;
        nextObjID = 19290;
        rewardCredits = 2500;

        sub = new List<SubObjective>();
        // hasConnectionFrom takes an ObjectiveConnectionsType, one airport code and a minimum
        // count: three connections touching "AMS". Entry 19920 reuses the same layout with 12.
        sub.Add(new SubObjective(false, "Create 3 connections from and to Amsterdam", PlayerObjectiveType.hasConnectionFrom, new object[] {ObjectiveConnectionsType.all, "AMS", 3 }, 2, "There are many ways to increase popularity. Expanding your network is one, placing special buildings (later in the game) is another.", AMCore.Instance.libraries.interfaceGUI.about_popularity));
                                    
        // A credits-only reward, so the decoration passes null for both the icon array and its
        // positions, as every such entry does.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1928, //Reward credits
                                        "Increase popularity by adding new routes", //Title
                                        "As RALTAVEL grew, so did the public's appetite for more exotic locations. The more connections an airport offers, the more popular it will become as a destination.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1928, new Vector2(0, 0), 5f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion

        #region OBJECTIVE 12

        // Entry 19290 links to 19300.
        objID = 19290;
        nextObjID = 19300;
        rewardCredits = 3000;

        sub = new List<SubObjective>();
        // Only the old VIP lounge type is accepted, count 1 at "AMS". A modern lounge would not be
        // in this array even though entry 19670 later asks for modern ones.
        sub.Add(new SubObjective(false, "Build a classic VIP lounge in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalVIPLoungeOld}, 1, "AMS" }, 1, "VIP lounges are terminal upgrades that increase passenger happiness and boost First Class tickets sales.", AMCore.Instance.libraries.interfaceGUI.about_luxury));
        // The same single type passed to hasAirportWith with no count, so the goal applies to all
        // owned airports as in entry 19270. This call passes advisor text but no sprite.
        sub.Add(new SubObjective(false, "Build a classic VIP lounge at all your airports.", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.terminalVIPLoungeOld } }, 1, "As you increase luxury at all airports, your flights will increase their luxury value, meaning they carry more higher-paying passengers."));

        // Both era slots are filled here. The reward is credits "5000" and the photo is offset (0,
        // 20) and tilted -4.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1929, //Reward credits
                                        "Increase happiness by adding new luxury buildings", //Title
                                        "During this era, air travel was reserved for wealthy passengers, who demanded a high level of service. Increase your airports' luxury value to attract more high-paying passengers!",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                       "September 1929",
                                        "Start of scheduled service between Amsterdam and Batavia. Until the outbreak of World War II, this was the world's longest regular scheduled service.",  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1929, new Vector2(0, 20), -4f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion




        #region OBJECTIVE 13

        // Entry 19300 links to 19310.
        objID = 19300;
        nextObjID = 19310;
        rewardCredits = 3500;

        sub = new List<SubObjective>();
        // The same three runway types that entry 19270 accepted with count 1, now with count 2.
        // One extra tarmac or reinforced runway at "AMS" satisfies it.
        sub.Add(new SubObjective(false, "Build a second tarmac runway in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.runwayTarmac, AirportEntityType.runwayReinforced, AirportEntityType.runwayReinforcedLong }, 2, "AMS" }, 2, "Runways and other buildings with the capacity icon will improve your airport\'s capacity. They will prevent delays and create faster ground operations.", AMCore.Instance.libraries.interfaceGUI.about_capacity));
        // Control towers of either era, count 3 at "AMS". The sub-goal of the previous entry's
        // text says one tower already exists at the start.
        sub.Add(new SubObjective(false, "Build a third air traffic control Tower (ATC) in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerOld, AirportEntityType.controlTowerModern }, 3, "AMS" }, 1, "Air traffic control towers (ATCs) are essential to operations. If you build more towers, you can control more flights at a time.", AMCore.Instance.libraries.interfaceGUI.about_capacity));

        // The first chain entry with non-good weather: rain, limited to {"AMS"}, with highlight
        // set to true. It passes two rewards in one array, airport "BUH" and then credits "5000",
        // and its decoration shows only the unlock_new_location icon.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1930, //Reward credits
                                        "Weather is disrupting flight schedules", //Title
                                        "Weather plays a huge factor in air travel. As more traffic comes to your airports, weather will start to affect your timetable. The 4 types of weather, sun, storm, snow and fog will disrupt daily business at your airport. You will need to expand your airport capacity to manage these disruptions.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description   
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airport, "BUH"), new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1930_photo, new Vector2(0, 60), 3, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_location }, new Vector2[] { new Vector2(-30, -50) }), //Techtree decorations
                                        WeatherCondition.rain, 
                                        new string[] { "AMS" },
                                        true
                                    ));
        #endregion

        #region OBJECTIVE 14

        // Entry 19310 links to 19320.
        objID = 19310;
        nextObjID = 19320;
        rewardCredits = 4000;
        sub = new List<SubObjective>();
        // hasPlaneByMoneyMaking puts the classification first and the count second ({profitable,
        // 10}). Entry 19880's hasAirportByHappyness does the opposite, so the layouts must be
        // copied per type, not by analogy.
        sub.Add(new SubObjective(false,"Own 10 profitable airplanes (green)", PlayerObjectiveType.hasPlaneByMoneyMaking, new object[] { MoneyMakingClassification.profitable, 10 }, 1, "The money icon on an airplane shows if it is making profit. Green is profitable, red means it's making a loss.", AMCore.Instance.libraries.interfaceGUI.about_income));

        // Credits reward "15000", larger than the usual 5000 of this stretch. The decoration is
        // offset (0, 80) and tilted -6.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1931, //Reward credits
                                        "Own 10 profitable airplanes", //Title
                                        "As operations grew, RALTAVEL became one of the first airlines to fly to South East Asia, first with a postal service and later with a passenger flight.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description   
                                        null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "15000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1931_photo, new Vector2(0, 80), -6f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion


        #region OBJECTIVE 15

        // Entry 19320 links to 19330.
        objID = 19320;
        nextObjID = 19330;
        rewardCredits = 4500;

        sub = new List<SubObjective>();
        // hasAirportTotal takes one int, the number of airports owned: 6 here, then 14 in entry
        // 19850 and 18 in entry 20130. The call ends at the int 0 with no advisor text.
        sub.Add(new SubObjective(false, "Have 6 airports in your network", PlayerObjectiveType.hasAirportTotal, new object[] {6}, 0));

        // Airplane reward "FF18" with the plane icon at (20, 350), the highest icon placement in
        // this era.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1932, //Reward credits
                                        "Expand your network", //Title
                                        "The Fokker F.XVIII was one of the first true airliners, built to accommodate 12 passengers. Some airplanes even had sleeping berths.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history
                                       false,  //Quick done
                                       true, //Unlocked by default
                                       false, //Callback when returning
                                       new int[] { nextObjID },
                                       new RewardData(new Reward[] { new Reward(RewardType.airplane,"FF18"), }, false, false, false, null, null, null),
                                       null,
                                       null,
                                       null,
                                       new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1932, new Vector2(0, 60), 2f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(20, 350) }), //Techtree decorations
                                       WeatherCondition.good,  
                                       null,
                                       false
                                   ));
        #endregion
        #region OBJECTIVE 16

        // Entry 19330 links to 19340.
        objID = 19330;
        nextObjID = 19340;
        rewardCredits = 5000;

        sub = new List<SubObjective>();
        // Earnings target 1000, ten times entry 19220's target. No advisor text is passed.
        sub.Add(new SubObjective(false, "Earn 1,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 1000 }, 0));

        // Both era slots are filled; the rest of the optional slots match the usual pattern of
        // nulls and a single next ID.
        era1Objectives.Add(new Objective(objID, //ID
                                       1919, //Unlocked rank
                                       sub, //Subobjectives
                                       1933, //Reward credits
                       "Create a profitable network", //Title
                                       "As operations grew, RALTAVEL became one of the first airlines to fly around the globe.",//Description
                                       null,
                                       null,//Benchmark
                                       null,
                                       null,
                                       "December 1933",
                                       "Christmas and New Year's mail from Amsterdam to Batavia arrives in a record time of just over 4 days aboard the Fokker F-XVIII 'Pelikaan'. Deliveries were in time for Christmas.",  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1933, new Vector2(0, 0), -4, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 17

        // Entry 19340 links to 19350, the last entry of the ERA 1 region.
        objID = 19340;
        nextObjID = 19350;
        rewardCredits = 5500;

        sub = new List<SubObjective>();
        // The task text mentions snowstorms, but nothing in this sub-goal sets weather. The snow
        // setting is the visual-weather argument of the Objective below, so the two must be kept
        // in step by hand.
        sub.Add(new SubObjective(false, "Earn 2,500 credits, with snowstorms in Europe.", PlayerObjectiveType.hasCreditsEarned, new object[] { 2500 }, 1, "It might be necessary to adjust your network to accommodate the tough winter conditions this year. Use the airplane card to remove connections and ground airplanes so they can be used for other connections.", AMCore.Instance.libraries.interfaceGUI.about_capacity));

        // Snow over an 11-code airport list, with highlight true. Entries 19490, 19680 and 19810
        // reuse the same 11 codes with highlight false, so an edit to one list does not reach the
        // others.
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1934, //Reward credits
                                        "Prosper during a harsh winter", //Title
                                        "Operating during the winter put a huge strain on pilots and ground personnel.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "1934:", //Era
                                        "First transatlantic flight, from Amsterdam to Curacao, with the Fokker F-XVIII 'Snip'.",  //Era description 
                                                                    null,
                                        true,//Has timeline
                                        false,//Has history  
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "7500"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1934_photo, new Vector2(-20, 20), 6.5f, null, null), //Techtree decorations
                                        WeatherCondition.snow, //Visual weather
                                        new string[] { "AMS", "PAR", "GVA", "VIE", "BER", "CPA", "OSL", "STO", "HEL", "IEV", "MOW" },
                                        true //Highlight target airports
                                    ));

        #endregion

        #endregion // END ERA 1


        #region ERA 2



        #region OBJECTIVE 18

        // Entry 19350 links to 19360. The ERA 2 region starts here, yet entries keep going into
        // the same list and chain.
        objID = 19350;
        nextObjID = 19360;
        rewardCredits = 6500;

        sub = new List<SubObjective>();
        // hasAirport with "JKT". Entry 19480 later asks for an "AMS"-"JKT" connection, so the
        // codes must match.
        sub.Add(new SubObjective(false, "Purchase landing rights to Jakarta", PlayerObjectiveType.hasAirport, new object[] { "JKT" }, 1, "In the bottom right corner, you can tap on the inventory button. Here you can buy planes and landing rights to destinations. Purchase destinations that expand your network towards South East Asia.", AMCore.Instance.libraries.interfaceGUI.about_shop));

        // Airplane reward "DC2" with the plane icon at (-50, -50). That placement recurs for
        // several later plane unlocks.
        era1Objectives.Add(new Objective(objID, //ID
                                        1935, //Unlocked rank
                                        sub, //Subobjectives
                                        1935, //Reward credits
                                        "Add Jakarta to your network", //Title
                                        "The introduction of longer range aircraft ushered in a new era in air travel, making destinations around the globe attainable.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history   
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "DC2"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_dc2_plus_photo, new Vector2(0, 0), -4f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, -50) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                    ));
        #endregion
        #region OBJECTIVE 19

        // Entry 19360 links to 19370.
        objID = 19360;
        nextObjID = 19370;
        rewardCredits = 7000;

        sub = new List<SubObjective>();
        // Three hangars at "AMS", counting both modern and old types.
        sub.Add(new SubObjective(false, "Equip Amsterdam with 3 hangars", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarModern, AirportEntityType.hangarOld }, 3, "AMS" }, 1, "Maintenance hangars automatically repair any plane that lands. The more hangars and upgrades you have, the cheaper and faster this can be done.", AMCore.Instance.libraries.interfaceGUI.about_maintenance));

        // Two rewards: era "2" and then credits "10000". Era rewards are strings like airplane
        // codes; "3" and "4" follow in entries 19610 and 19720. The decoration shows
        // unlock_new_age_global, the icon that goes with an era reward.
        era1Objectives.Add(new Objective(objID, //ID
                                       1919, //Unlocked rank
                                       sub, //Subobjectives
                                       1936, //Reward credits
                                       "Learn about maintenance", //Title
                                       "With the arrival of the DC-2, air travel had come of age. Airplanes that could reach the corners of the globe made maintenance and ground operations more important. Build hangars and other infrastructure to keep your airplanes in good condition. If an airplane reaches a critically low maintenance level - indicated by the red wrench - it will be grounded until maintenance hangars are built at that airport.",//Description
                                       null,
                                       null,//Benchmark
                                       null,
                                       null,
                                       null,
                                       null,
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.era,"2"), new Reward(RewardType.credits, "10000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_global_age, new Vector2(0, -35), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_age_global }, new Vector2[] { new Vector2(-70, -50) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                   ));
        #endregion


        #region OBJECTIVE 20

        // Entry 19370 links to 19380.
        objID = 19370;
        nextObjID = 19380;
        rewardCredits = 7500;

        sub = new List<SubObjective>();
        // Fuel-station upgrade of either hangar type, count 1 at "AMS". This is the one sub-goal
        // in the list that passes two nulls and then true after its sprite. Its advisor text
        // concerns the settings panel's game-mode switch rather than the building.
        sub.Add(new SubObjective(false, "Build a fuel station upgrade for a hangar in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarOldFuelStation, AirportEntityType.hangarModernFuelStation }, 1, "AMS" }, 1, "You can now switch game mode in the settings panel. This will switch the mode from your game from story mode to advanced mode.", AMCore.Instance.libraries.interfaceGUI.about_switch, null, null, true));

        // Credits-only reward. The photo is offset (0, 0) and tilted -4.
        era1Objectives.Add(new Objective(objID, //ID
                                       1919, //Unlocked rank
                                       sub, //Subobjectives
                                       1937, //Reward credits
                                       "Upgrade your maintenance capabilities", //Title
                                       "Maintenance was carried out at the larger airports RALTAVEL flew to, mainly Amsterdam. Make sure that along their routes, all your airplanes pass an airport with maintenance capabilities.",//Description
                                       null,
                                       null,//Benchmark
                                       null,
                                       null,
                                       null, //Era
                                        null,  //Era description  
                                        null,
                                        true,//Has timeline
                                        false,//Has history   
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1937_photo, new Vector2(0, 0), -4f, null, null), //Techtree decorations
                                        WeatherCondition.good,
                                        null,
                                        false
                                   ));
        #endregion
        #region OBJECTIVE 21

        // Entry 19380 links to 19390.
        objID = 19380;
        nextObjID = 19390;
        rewardCredits = 8000;

        sub = new List<SubObjective>();
        // Repair-station upgrade of either hangar type, count 1 at "AMS". The call ends at the int
        // 0.
        sub.Add(new SubObjective(false, "Build a repair station upgrade for the hangar in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarModernRepairStation, AirportEntityType.hangarOldRepairStation }, 1, "AMS" }, 0));

        // Every optional text slot is null. The photo is offset (0, 30) and tilted 8.
        era1Objectives.Add(new Objective(objID, //ID
                                                1919, //Unlocked rank
                                                sub, //Subobjectives
                                                1938, //Reward credits
                                                "Learn about maintenance upgrades", //Title
                                                "Maintenance was carried out at the larger airports RALTAVEL flew to, mainly Amsterdam. Make sure that along their routes, all your airplanes pass an airport with maintenance capabilities.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history   
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1938_photo, new Vector2(0, 30), 8, null, null), //Techtree decorations
                                                WeatherCondition.good,
                                                null,
                                                false
                                           ));
        #endregion


        #region OBJECTIVE 22

        // Entry 19390 links to 19460, the one jump of 70 in the chain. No entry in this list uses
        // the IDs in between, so a new entry placed here could take one.
        objID = 19390;
        nextObjID = 19460;
        rewardCredits = 8500;

        sub = new List<SubObjective>();
        // hasMaximumPlanes puts an upper bound in the same {selector, count} shape that
        // hasAirplanesBought uses for a minimum. Here the goal is met with at most 5 planes of any
        // model.
        sub.Add(new SubObjective(false, "Sell all your aircraft except 5", PlayerObjectiveType.hasMaximumPlanes, new object[] { "all", 5 }, 2, "You can sell an aircraft when an airplane is grounded. A removal dialogue will appear when you press the airplane card. You can ground an airplane by removing connections. To delete an airplane, you must wait until it is not flying between airports.", AMCore.Instance.libraries.interfaceGUI.about_selling));

        // Credits "10000". The decoration uses its own photo at (0, 0), tilted -2.
        era1Objectives.Add(new Objective(objID, //ID
                                                1919, //Unlocked rank
                                                sub, //Subobjectives
                                                1939, //Reward credits
                                                "Wartime operations", //Title
                                                "RALTAVEL did not fly in Europe during World War II. Many airplanes were used for emergency transport or were lost during the conflict. Certain routes were maintained, such as the one from England (Bristol) to Lisbon.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description  
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "10000"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1939_photo, new Vector2(0, 0), -2f, null, null), //Techtree decorations
                                                WeatherCondition.good, 
                                                null,
                                                false
                                           ));
        #endregion
        #region OBJECTIVE 23

        // Entry 19460 links to 19470.
        objID = 19460;
        nextObjID = 19470;
        rewardCredits = 9000;
        sub = new List<SubObjective>();
        // hasAirport with "NYC". The next entry's connection goal reuses this code.
        sub.Add(new SubObjective(false, "Purchase landing rights to New York", PlayerObjectiveType.hasAirport, new object[] { "NYC" }, 2, "In the bottom right corner, you can tap on the inventory button. Here you can buy planes and landing rights to destinations. Choose destinations and purchase landing rights to New York.", AMCore.Instance.libraries.interfaceGUI.about_shop));

        // Airplane reward "DC6", the same code the next entry's purchase goal names.
        era1Objectives.Add(new Objective(objID, //ID
                                        1946, //Unlocked rank
                                        sub, //Subobjectives
                                        1946, //Reward credits
                                        "Create a transatlantic connection", //Title
                                        "After the war, RALTAVEL was the first continental European airline to launch transatlantic routes, the first being from Amsterdam to New York.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null, //Era
                                        "21 May 1946",
                                        "Start of scheduled service between Amsterdam and New York with the Douglas DC-4 'Rotterdam'.",  //Era description   
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "DC6"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_dc6_plus_photo, new Vector2(0, 0), 3, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, -50) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                           ));
        #endregion


        #region OBJECTIVE 24

        // Entry 19470 links to 19480.
        objID = 19470;
        nextObjID = 19480;
        rewardCredits = 9500;

        sub = new List<SubObjective>();
        // hasAirplanesBought with a model code instead of "all": one purchase of "DC6", the plane
        // entry 19460 just unlocked.
        sub.Add(new SubObjective(false, "Purchase a Douglas DC-6 airplane", PlayerObjectiveType.hasAirplanesBought, new object[] { "DC6", 1 }, 2, "To purchase airplanes, tap on the inventory  button. Once in the airplane inventory, purchase a DC-6.", AMCore.Instance.libraries.interfaceGUI.about_shop));
        // hasConnectionBetween with two codes, "AMS" and "NYC", showing the shorter form of this
        // variable-length array. The call ends at the int 0 with no text.
        sub.Add(new SubObjective(false, "Have a plane flying between New York and Amsterdam", PlayerObjectiveType.hasConnectionBetween, new object[] { "AMS", "NYC" }, 0));

        // First use of timeline_historical_missing_photo at offset (80, 0) with rotation 0. Most
        // later entries without a photo of their own repeat this combination, some writing the
        // rotation as -0f, which is the same as 0 for these values.
        era1Objectives.Add(new Objective(objID, //ID
                                        1947, //Unlocked rank
                                        sub, //Subobjectives
                                        1947, //Reward credits
                                        "Expand your network in the Americas", //Title
                                        "America is the spiritual home of air travel. Expand your operations here to become a world-class airline.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description   
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0f, null, null), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                           ));
        #endregion
        #region OBJECTIVE 25

        // Entry 19480 links to 19490.
        objID = 19480;
        nextObjID = 19490;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // hasConnectionFromTo with ObjectiveConnectionsType.all and "AMS" first, followed by "JKT"
        // from entry 19350.
        sub.Add(new SubObjective(false, "Create a direct flight between Jakarta to Amsterdam", PlayerObjectiveType.hasConnectionFromTo, new object[] { ObjectiveConnectionsType.all, "AMS", "JKT" }, 2, "The speed and range of an airplane are indicated in the airplane card and in the shop. Make sure you don't use expensive large aircraft for short and minor flights, since the costs of these larger planes are much higher.", AMCore.Instance.libraries.interfaceGUI.about_airplane));

        // Airplane reward "CV240" with the plane icon at (-50, -50).
        era1Objectives.Add(new Objective(objID, //ID
                                        1919, //Unlocked rank
                                        sub, //Subobjectives
                                        1948, //Reward credits
                                        "Expand your global network", //Title
                                        "Introduce multiple transatlantic flights and achieve a full global network.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        "1948",
                                        "RALTAVEL becomes the first airline in the world to offer 5 different transatlantic routes.",  //Era description   
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.airplane, "CV240"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_convair_plus_photo, new Vector2(0, 0), 4f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, -50) }), //Techtree decorations
                                        WeatherCondition.good,  
                                        null,
                                        false
                                           ));
        #endregion


        #region OBJECTIVE 26

        // Entry 19490 links to 19500.
        objID = 19490;
        nextObjID = 19500;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Earnings target 7500, with the int 0 and no advisor text.
        sub.Add(new SubObjective(false, "Earn 7,500 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 7500 }, 0));


        // Rain over the same 11 codes as entry 19340, but with highlight false. The unlocked-rank
        // argument and the fourth argument are both 1949 here, and from this entry on they match
        // in every remaining block.
        era1Objectives.Add(new Objective(objID, //ID
                                        1949, //Unlocked rank
                                        sub, //Subobjectives
                                        1949, //Reward credits
                                        "Prosper during a stormy summer", //Title
                                        "Operating during stormy seasons puts a huge strain on air flight operations.",//Description
                                        null,
                                        null,//Benchmark
                                        null,
                                        null,
                                        null, //Era
                                        null,  //Era description    
                                        null,
                                        true,//Has timeline
                                        false,//Has history 
                                        false,  //Quick done
                                        true, //Unlocked by default
                                        false, //Callback when returning
                                        new int[] { nextObjID },
                                        new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                        null,
                                        null,
                                        null,
                                        new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1949, new Vector2(0, 0), -7, null, null), //Techtree decorations
                                        WeatherCondition.rain, 
                                        new string[] { "AMS", "PAR", "GVA", "VIE", "BER", "CPA", "OSL", "STO", "HEL", "IEV", "MOW" },
                                        false
                                    ));
        #endregion

        #region OBJECTIVE 27

        // Entry 19500 links to 19510.
        objID = 19500;
        nextObjID = 19510;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Only the modern tower type counts, so the old towers built for entry 19300 do not
        // satisfy this goal.
        sub.Add(new SubObjective(false, "Build a modern air traffic control tower in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerModern }, 1, "AMS" }, 0));


        // Two rewards: airplane "L1049" and credits "5000". The plane icon is placed at (-50, 80).
        era1Objectives.Add(new Objective(objID, //ID
                                                1950, //Unlocked rank
                                                sub, //Subobjectives
                                                1950, //Reward credits
                                                "Build a modern ATC in Amsterdam", //Title
                                                "The renovation of Schiphol Airport began in 1947. You can now build modern air traffic control towers (ATCs), which make it possible to build modern upgrades.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "1950",
                                                "RALTAVEL introduces the Delftware miniature houses. On board First Class passengers are presented with a porcelain house containing Dutch gin. Over the years, the miniature houses have become desirable collectors' items.",  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history 
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.airplane, "L1049"), new Reward(RewardType.credits, "5000") }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_constellation_plus_photo, new Vector2(-30, 0), 4, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 80) }), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion
        #region OBJECTIVE 28

        // Entry 19510 links to 19520.
        objID = 19510;
        nextObjID = 19520;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // The shortest SubObjective call in the list: only the flag, text, type and parameter
        // array. Every trailing parameter is left to the constructor.
        sub.Add(new SubObjective(false, "Purchase landing rights to Kuala Lumpur", PlayerObjectiveType.hasAirport, new object[] { "KUL" }));


        // Credits "2500". The photo is offset (20, 0) and tilted -1.
        era1Objectives.Add(new Objective(objID, //ID
                                                1951, //Unlocked rank
                                                sub, //Subobjectives
                                                1951, //Reward credits
                                                "Add Kuala Lumpur to your network", //Title
                                                "RALTAVEL started flying to Australia in 1951. Match this achievement.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "1951",
                                                "RALTAVEL starts flying to the only corner of the world that was not yet covered by its network: Australia.",  //Era description    
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1951_photo, new Vector2(20, 0), -1f, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion


        #region OBJECTIVE 29

        // Entry 19520 links to 19530.
        objID = 19520;
        nextObjID = 19530;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // A single accepted type, transitCenter, count 1 at "AMS". Entry 19750 later asks for five
        // anywhere.
        sub.Add(new SubObjective(false, "Add a transit centre to Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.transitCenter }, 1, "AMS" }, 0));


        // All optional text slots are null, and the decoration is the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                                1952, //Unlocked rank
                                                sub, //Subobjectives
                                                1952, //Reward credits
                                                "Add a transit centre to Amsterdam", //Title
                                                "Bigger airplanes mean more passengers. You need to improve transit means at your airports.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description  
                                                null,
                                                true,//Has timeline
                                                false,//Has history 
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion
        #region OBJECTIVE 30

        // Entry 19530 links to 19540.
        objID = 19530;
        nextObjID = 19540;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // serviceCenter alone, count 1 at "AMS". The call ends at the int 0.
        sub.Add(new SubObjective(false, "Add a service centre to Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.serviceCenter }, 1, "AMS" }, 0));


        // Both era slots filled; credits "5000".
        era1Objectives.Add(new Objective(objID, //ID
                                                1953, //Unlocked rank
                                                sub, //Subobjectives
                                                1953, //Reward credits
                                                "Add a service centre to Amsterdam", //Title
                                                "As people became more comfortable with air travel, they demanded and expected better service. RALTAVEL has always been able to provide top-quality ground and air service.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "1953",
                                                "The RALTAVEL Works Council is established. At the time, it was quite exceptional for a company to have an internal organisation representing the interests of its employees.",  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history 
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion

        #region OBJECTIVE 31

        // Entry 19540 links to 19550.
        objID = 19540;
        nextObjID = 19550;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // securityCenter, count 1 at "AMS". Like entry 19510 this call stops after the parameter
        // array.
        sub.Add(new SubObjective(false, "Add a security centre to Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.securityCenter }, 1, "AMS" }));


        // Credits "5000". The photo is offset (0, 0) and tilted 4.
        era1Objectives.Add(new Objective(objID, //ID
                                                1954, //Unlocked rank
                                                sub, //Subobjectives
                                                1954, //Reward credits
                                                "Add a security centre to Amsterdam", //Title
                                                "More airplanes make high-standard safety services necessary. This improves the speed of service, since safety can be handled better and more efficiently.",//Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description  
                                                null,
                                                true,//Has timeline
                                                false,//Has history 
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null,
                                                null,
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1954_photo, new Vector2(0, 0), 4f, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion


        #region OBJECTIVE 32

        // Entry 19550 links to 19560.
        objID = 19550;
        nextObjID = 19560;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Radar expansion, count 1 at "AMS". The call passes advisor text but no sprite. Entry
        // 19570 then asks for the same type at every airport.
        sub.Add(new SubObjective(false, "Build a radar upgrade in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerRadarExpansion }, 1, "AMS" }, 1, "Radar upgrades will reduce the impact of foggy weather on your airports."));


        // The inline labels here name the seventh slot "Advisor tip" and mark the special-feature
        // slots; all of them are null.
        era1Objectives.Add(new Objective(objID, //ID
                                                1955, //Unlocked rank
                                                sub, //Subobjectives
                                                1955, //Reward credits
                                                "Learn about radar upgrades", //Title
                                                "Radars first became available to airports in the 1950s. This reduced the effect of foggy weather and mist.", //Description
                                                null, //Advisor tip
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1955_photo1, new Vector2(0, 0), -6, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion
        #region OBJECTIVE 33

        // Entry 19560 links to 19570.
        objID = 19560;
        nextObjID = 19570;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // fireStation, count 1 at "AMS", with no advisor text.
        sub.Add(new SubObjective(false, "Build a fire station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.fireStation }, 1, "AMS" }));


        // Credits "5000". The photo is tilted 2.
        era1Objectives.Add(new Objective(objID, //ID
                                                1956, //Unlocked rank
                                                sub, //Subobjectives
                                                1956, //Reward credits
                                                "Add a fire station to Amsterdam", //Title
                                                "Jet aircraft are coming, but they require stringent safety measures. Build a fire station in Amsterdam in preparation for jet aircraft.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1956_photo1, new Vector2(0, 0), 2, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion


        #region OBJECTIVE 34

        // Entry 19570 links to 19580.
        objID = 19570;
        nextObjID = 19580;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // hasAirportWith with only the modern tower type and no count. The whole-network form asks
        // for it at every owned airport.
        sub.Add(new SubObjective(false, "Upgrade all your airports with modern air traffic control towers", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerModern } }));
        // Same form for the radar expansion. Both sub-goals of this entry use the same one-array
        // layout.
        sub.Add(new SubObjective(false, "Provide radar upgrades for all your airports", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerRadarExpansion } }));


        // Credits "10000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                                1957, //Unlocked rank
                                                sub, //Subobjectives
                                                1957, //Reward credits
                                                "Prepare for a new age", //Title
                                                "In a few years, you'll need to get ready for jet aircraft. These much larger and heavier planes require better facilities at your airports.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null, //Era
                                                null,  //Era description    
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "10000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                           ));
        #endregion
        #region OBJECTIVE 35

        // Entry 19580 links to 19590.
        objID = 19580;
        nextObjID = 19590;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Both reinforced runway types, without plain tarmac, so the tarmac runways from earlier
        // goals do not count here.
        sub.Add(new SubObjective(false, "Upgrade all your airports with reinforced runways", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.runwayReinforced, AirportEntityType.runwayReinforcedLong } }));


        // Both era slots filled; credits "5000".
        era1Objectives.Add(new Objective(objID, //ID
                                               1958, //Unlocked rank
                                               sub, //Subobjectives
                                               1958, //Reward credits
                                               "Reinforce your runways", //Title
                                               "Heavier aircraft demand that every airport has a reinforced runway.", //Description
                                               null,
                                               null,//Benchmark
                                               null,
                                               null,
                                               "1 November 1958",
                                               "RALTAVEL launches its Amsterdam-Tokyo service via the North Pole using the Douglas DC-7 'Carabische Zee'.",  //Era description   
                                               null,
                                               true,//Has timeline
                                               false,//Has history 
                                               false,  //Quick done
                                               true, //Unlocked by default
                                               false, //Callback when returning
                                               new int[] { nextObjID },
                                               new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                               null, //Special features
                                               null, //Special progress
                                               null,
                                               new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1958_photo, new Vector2(0, 0), 3, null, null), //Techtree decorations
                                               WeatherCondition.good,  
                                               null,
                                               false
                                          ));
        #endregion


        #region OBJECTIVE 36

        // Entry 19590 links to 19600.
        objID = 19590;
        nextObjID = 19600;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // securityCenterCustoms, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a customs station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.securityCenterCustoms }, 1, "AMS" }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                               1959, //Unlocked rank
                                               sub, //Subobjectives
                                               1959, //Reward credits
                                               "Customs", //Title
                                               "As international air travel grows, you will need dedicated customs upgrades to function efficiently.", //Description
                                               null,
                                               null,//Benchmark
                                               null,
                                               null,
                                               null,
                                               null,  //Era description   
                                               null,
                                               true,//Has timeline
                                               false,//Has history  
                                               false,  //Quick done
                                               true, //Unlocked by default
                                               false, //Callback when returning
                                               new int[] { nextObjID },
                                               new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                               null, //Special features
                                               null, //Special progress
                                               null,
                                               new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                               WeatherCondition.good,  
                                               null,
                                               false
                                          ));
        #endregion
        #region OBJECTIVE 37

        // Entry 19600 links to 19610.
        objID = 19600;
        nextObjID = 19610;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Earnings target 20000; the call stops after the parameter array.
        sub.Add(new SubObjective(false, "Earn 20,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 20000 }));


        // Two rewards: airplane "DC8" and credits "5000". The next entry's fleet goal uses "DC8",
        // so the strings must match.
        era1Objectives.Add(new Objective(objID, //ID
                                                1960, //Unlocked rank
                                                sub, //Subobjectives
                                                1960, //Reward credits
                                                "Ready yourself for the Jet Age", //Title
                                                "Jet planes are expensive and you need to be ready to finance these purchases. Earn enough money to have a solid financial base.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "March 1960",
                                                "RALTAVEL enters the Jet Age with the introduction of the Douglas DC-8. In the space of 50 years, aircraft have evolved from adventurous flying machines into a comfortable and reliable mode of transport.",  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.airplane, "DC8"), new Reward(RewardType.credits, "5000") }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_dc8_plus_photo, new Vector2(0, 0), 2, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 80) }), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                          ));
        #endregion


        #region OBJECTIVE 38

        // Entry 19610 links to 19620.
        objID = 19610;
        nextObjID = 19620;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // hasPlane takes a model code and a count: two "DC8". Entry 19940 passes a longer
        // four-element form of this type.
        sub.Add(new SubObjective(false, "Have 2 Douglas DC-8 Aircraft in use", PlayerObjectiveType.hasPlane, new object[] { "DC8", 2 }));


        // Era "3" and credits "10000". The decoration uses unlock_new_age_jet at (270, 340) and is
        // offset (0, -35), the same offset as the other two age-change entries.
        era1Objectives.Add(new Objective(objID, //ID
                                                1961, //Unlocked rank
                                                sub, //Subobjectives
                                                1961, //Reward credits
                                                "Own 2 Douglas DC-8 aircraft", //Title
                                                "The DC-8 ushered in the Jet Age. Having enough of these airplanes means you can unlock a new stage in the history of RALTAVEL.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null,
                                                null,  //Era description  
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.era, "3"), new Reward(RewardType.credits, "10000") }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_jet_age, new Vector2(0, -35), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_age_jet }, new Vector2[] { new Vector2(270, 340) }), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                          ));
        #endregion
        #region OBJECTIVE 39

        // Entry 19620 links to 19630.
        objID = 19620;
        nextObjID = 19630;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Only hangarModern is accepted, count 1 at "AMS". The old hangars that also satisfied
        // entry 19360 do not count.
        sub.Add(new SubObjective(false, "Build a modern hangar in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarModern }, 1, "AMS" }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                                1962, //Unlocked rank
                                                sub, //Subobjectives
                                                1962, //Reward credits
                                                "Build a modern hangar in Amsterdam", //Title
                                                "You can't maintain a large jet like the DC-8 with old hangars because they just don't fit! You will need to build modern hangars to support your new jet fleet.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "1962",
                                                "David Ogilvy, the renowned advertising guru, adds the pay-off 'Reliable' to RALTAVEL's advertising. ",  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history   
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                          ));
        #endregion


        #region OBJECTIVE 40

        // Entry 19630 links to 19640.
        objID = 19630;
        nextObjID = 19640;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // terminalModern at every owned airport, in the one-array form.
        sub.Add(new SubObjective(false, "Build a modern terminal at every airport", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.terminalModern } }));
        // The first hasAirportWith with a count and a trailing true: {gate type, 2, true}. The
        // task text reads this as two modern gates per modern terminal. Entry 20030 repeats the
        // three-element shape for hangars.
        sub.Add(new SubObjective(false, "Build 2 modern gates for every modern terminal", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.terminalGateModern }, 2, true }));


        // Credits "15000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                                1963, //Unlocked rank
                                                sub, //Subobjectives
                                                1963, //Reward credits
                                                "Modern convenience", //Title
                                                "You will need to upgrade your terminals to a more modern standard, one befitting your new jet fleet. Modern terminals offer a whole range of new upgrades to be built.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                "1963",
                                                "Design expert F.H.K. Henrion adds the crown to the RALTAVEL logo.",  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history  
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "15000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                          ));
        #endregion
        #region OBJECTIVE 41

        // Entry 19640 links to 19650.
        objID = 19640;
        nextObjID = 19650;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // trainStation, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a train station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.trainStation }, 1, "AMS" }));
        // transitTaxiStation, count 1 at "AMS". Both sub-goals target the same airport.
        sub.Add(new SubObjective(false, "Build a taxi station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.transitTaxiStation }, 1, "AMS" }));


        // Both era slots null; credits "5000".
        era1Objectives.Add(new Objective(objID, //ID
                                                1964, //Unlocked rank
                                                sub, //Subobjectives
                                                1964, //Reward credits
                                                "Mass transit", //Title
                                                "Modern airports are connected to all forms of transportation, not just air travel.", //Description
                                                null,
                                                null,//Benchmark
                                                null,
                                                null,
                                                null,
                                                null,  //Era description   
                                                null,
                                                true,//Has timeline
                                                false,//Has history   
                                                false,  //Quick done
                                                true, //Unlocked by default
                                                false, //Callback when returning
                                                new int[] { nextObjID },
                                                new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                                null, //Special features
                                                null, //Special progress
                                                null,
                                                new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                                WeatherCondition.good,  
                                                null,
                                                false
                                         ));
        #endregion
        #region OBJECTIVE 42

        // Entry 19650 links to 19660.
        objID = 19650;
        nextObjID = 19660;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // serviceCenterCatering, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a catering station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.serviceCenterCatering }, 1, "AMS" }));
        // serviceCenterCleaning, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a cleaning station in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.serviceCenterCleaning }, 1, "AMS" }));


        // Credits "5000". The photo is offset (0, 0) and tilted -3.
        era1Objectives.Add(new Objective(objID, //ID
                                               1965, //Unlocked rank
                                               sub, //Subobjectives
                                               1965, //Reward credits
                                               "Upgrade to a new standard", //Title
                                               "Modern terminals offer excellent service. You should contemplate upgrading your airports with all kinds of services.", //Description
                                               null,
                                               null,//Benchmark
                                               null,
                                               null,
                                               "11 May 1965",
                                               "RALTAVEL is the first airline to make use of jet engines and metal propellers.",  //Era description   
                                               null,
                                               true,//Has timeline
                                               false,//Has history  
                                               false,  //Quick done
                                               true, //Unlocked by default
                                               false, //Callback when returning
                                               new int[] { nextObjID },
                                               new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                               null, //Special features
                                               null, //Special progress
                                               null,
                                               new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1965_photo, new Vector2(0, 0), -3, null, null), //Techtree decorations
                                               WeatherCondition.good,  
                                               null,
                                               false
                                          ));
        #endregion


        #region OBJECTIVE 43

        // Entry 19660 links to 19670.
        objID = 19660;
        nextObjID = 19670;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // shoppingCenter, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a shopping centre in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.shoppingCenter }, 1, "AMS" }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1966, //Unlocked rank
                                              sub, //Subobjectives
                                              1966, //Reward credits
                                              "Let's shop", //Title
                                              "While you're shopping for new aircraft and airports, why not let your passengers shop at the airport?", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "January 1966",
                                              "Introduction of the first issue of Holland Herald, the oldest inflight magazine in the world, still published under its original name. Up to now, over 550 editions have been published.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                         ));
        #endregion
        #region OBJECTIVE 44

        // Entry 19670 links to 19680.
        objID = 19670;
        nextObjID = 19680;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Ten modern VIP lounges with no airport code. The array has only two elements, and the
        // task text says "around the world".
        sub.Add(new SubObjective(false, "Build 10 modern VIP lounges around the world.", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalVIPLoungeModern }, 10 }));


        // Credits "10000". The photo is tilted -6.
        era1Objectives.Add(new Objective(objID, //ID
                                              1967, //Unlocked rank
                                              sub, //Subobjectives
                                              1967, //Reward credits
                                              "Service the jet set", //Title
                                              "Your passengers might be getting tired of standard service. The jet set wants top-quality service. Why don't you build them some VIP lounges?", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "April 1967",
                                              "RALTAVEL moves to its new operational base at Schiphol-Centre. An ultra-modern international airport featuring a revolutionary design. To this day, Schiphol has been repeatedly voted best airport in Europe and the world.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "10000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1967_photo2, new Vector2(0, 0), -6, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                         ));
        #endregion

        #region OBJECTIVE 45

        // Entry 19680 links to 19690.
        objID = 19680;
        nextObjID = 19690;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Ten modern de-icing stations anywhere. No old variant is listed.
        sub.Add(new SubObjective(false, "Build 10 de-icing stations around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarModernDeicingStation }, 10 }));


        // Snow over the shared 11-code list, highlight false. Two rewards: airplane "DC10" and
        // credits "25000". The plane icon sits at (250, -50) and the decoration at (0, 70).
        era1Objectives.Add(new Objective(objID, //ID
                                               1968, //Unlocked rank
                                               sub, //Subobjectives
                                               1968, //Reward credits
                                               "Snow storm", //Title
                                               "With the advent of modern aircraft maintenance, de-icing became standard procedure. This allows for your planes to fly during snowy weather.",
                                               null,
                                               null,//Benchmark
                                               null,
                                               null,
                                               null, //Era
                                               "RALTAVEL's posters win a 'Lamp' award, the most prestigious Dutch advertising prize.",  //Era description     
                                               null,
                                               true,//Has timeline
                                               false,//Has history
                                               false,  //Quick done
                                               true, //Unlocked by default
                                               false, //Callback when returning
                                               new int[] { nextObjID },
                                               new RewardData(new Reward[] { new Reward(RewardType.airplane, "DC10"), new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                               null, //Special features
                                               null, //Special progress
                                               null,
                                               new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_dc10_plus_photo, new Vector2(0, 70), 2, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(250, -50) }), //Techtree decorations
                                               WeatherCondition.snow,  
                                               new string[] { "AMS", "PAR", "GVA", "VIE", "BER", "CPA", "OSL", "STO", "HEL", "IEV", "MOW" },
                                               false
                                          ));
        #endregion


        #region OBJECTIVE 46

        // Entry 19690 links to 19700.
        objID = 19690;
        nextObjID = 19700;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // museum, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a museum in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.museum }, 1, "AMS" }));


        // Credits "50000". The photo is tilted -7.
        era1Objectives.Add(new Objective(objID, //ID
                                               1969, //Unlocked rank
                                               sub, //Subobjectives
                                               1969, //Reward credits
                                               "Making history", //Title
                                               "After 50 years, your airline has made history. Why not celebrate with your own museum?", //Description
                                               null,
                                               null,//Benchmark
                                               null,
                                               null,
                                               null, //Era
                                               null,  //Era description  
                                               null,
                                               true,//Has timeline
                                               false,//Has history
                                               false,  //Quick done
                                               true, //Unlocked by default
                                               false, //Callback when returning
                                               new int[] { nextObjID },
                                               new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                               null, //Special features
                                               null, //Special progress
                                               null,
                                               new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1969_photo1, new Vector2(0, 0), -7f, null, null), //Techtree decorations
                                               WeatherCondition.good, 
                                               null,
                                               false
                                          ));
        #endregion
        #region OBJECTIVE 47

        // Entry 19700 links to 19710.
        objID = 19700;
        nextObjID = 19710;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Ten modern hangars anywhere. The count includes the one at "AMS" from entry 19620 if it
        // still stands.
        sub.Add(new SubObjective(false, "Build 10 modern hangars around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hangarModern }, 10 }));


        // Credits "50000". The photo is offset (0, -30) and tilted 6.
        era1Objectives.Add(new Objective(objID, //ID
                                              1970, //Unlocked rank
                                              sub, //Subobjectives
                                              1970, //Reward credits
                                              "Maintenance upgrade", //Title
                                              "Whenever an airplane flies on a route without maintenance hangars, it will eventually be grounded until it can be repaired.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1970",
                                              "RALTAVEL becomes the first airline in Europe to carry over 1 million passengers within a single year.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1970_photo, new Vector2(0, -30), 6, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 48

        // Entry 19710 links to 19720.
        objID = 19710;
        nextObjID = 19720;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Earnings target 100000, with no advisor text.
        sub.Add(new SubObjective(false, "Earn 100,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 100000 }));


        // Airplane reward "B747", which the next entry's fleet goal names. The icon sits at (-50,
        // 220).
        era1Objectives.Add(new Objective(objID, //ID
                                              1971, //Unlocked rank
                                              sub, //Subobjectives
                                              1971, //Reward credits
                                              "Prepare for the Jumbo", //Title
                                              "The 747 is coming, a wide-body aircraft that has revolutionised air travel. Make sure you have enough financial resources.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1971",
                                              "February 1971: The Wide-Body Age begins with the arrival of the Boeing 747-206B.\n\n1 March 1971: RALTAVEL Head Office opens in Amstelveen, south of Amsterdam.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "B747"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_747, new Vector2(0, 50), -3f, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 220) }), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 49

        // Entry 19720 links to 19730.
        objID = 19720;
        nextObjID = 19730;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // hasPlane with "B747" and count 1.
        sub.Add(new SubObjective(false, "Have 1 Boeing 747 aircraft in service", PlayerObjectiveType.hasPlane, new object[] { "B747", 1 }));


        // Era "4" is the only reward. The decoration uses unlock_new_age_modern at (380, 320) with
        // the (0, -35) offset shared by the age-change entries.
        era1Objectives.Add(new Objective(objID, //ID
                                              1972, //Unlocked rank
                                              sub, //Subobjectives
                                              1972, //Reward credits
                                              "The modern age", //Title
                                              "With a fleet of 747 aircraft, your airline has truly reached the modern age.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.era, "4") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_modern_age, new Vector2(0, -35), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_age_modern }, new Vector2[] { new Vector2(380, 320) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 50

        // Entry 19730 links to 19740.
        objID = 19730;
        nextObjID = 19740;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // corporateOffice, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build corporate offices in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.corporateOffice }, 1, "AMS" }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1973, //Unlocked rank
                                              sub, //Subobjectives
                                              1973, //Reward credits
                                              "Welcome to the modern age", //Title
                                              "In 1967, RALTAVEL started building a state-of-the-art corporate headquarters. It's time your airline also had its own headquarters.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1973",
                                              "The term 'reliable' is used as an ongoing pay-off and is incorporated into the advertising slogan: 'RALTAVEL. The reliable airline of those surprising Dutch.'",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion


        #region OBJECTIVE 51

        // Entry 19740 links to 19750.
        objID = 19740;
        nextObjID = 19750;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Five corporate offices anywhere, with no airport code.
        sub.Add(new SubObjective(false, "Build 5 corporate offices around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.corporateOffice }, 5 }));
        // Five marketing upgrades anywhere. The count is independent of the first sub-goal in this
        // data.
        sub.Add(new SubObjective(false, "Upgrade 5 corporate offices with a marketing upgrade", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.corporateOfficesMarketing }, 5 }));


        // Both era slots filled; credits "2500".
        era1Objectives.Add(new Objective(objID, //ID
                                              1974, //Unlocked rank
                                              sub, //Subobjectives
                                              1974, //Reward credits
                                              "Promote your services", //Title
                                              "To attract more passengers, you will need to market your services with a marketing upgrade to your corporate offices.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1974", //Era
                                              "RALTAVEL introduces special Full Fare Facilities (FFF) for customers who have paid the highest Economy Class fare. This service is the precursor to RALTAVEL's renowned Business Class product.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 52

        // Entry 19750 links to 19760.
        objID = 19750;
        nextObjID = 19760;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Five transit centres anywhere.
        sub.Add(new SubObjective(false, "Build 5 transit centres around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.transitCenter }, 5 }));
        // Five bus-station upgrades anywhere.
        sub.Add(new SubObjective(false, "Upgrade 5 transit centres with bus stations", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.transitBusStation }, 5 }));
        // Five parking lots anywhere. This entry has three sub-goals, each a separate five-count.
        sub.Add(new SubObjective(false, "Upgrade 5 transit centres with parking lots", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.parkingLot }, 5 }));


        // Credits "25000". The photo is offset (0, 0) with no tilt.
        era1Objectives.Add(new Objective(objID, //ID
                                              1975, //Unlocked rank
                                              sub, //Subobjectives
                                              1975, //Reward credits
                                              "Mass transit II", //Title
                                              "New transit options are available for building bus stations and parking lots.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1975",
                                              "November 1975: The introduction of the Boeing 747-306B Combi to the fleet marks an important milestone for RALTAVEL cargo transportation.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1975_photo, new Vector2(0, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 53

        // Entry 19760 links to 19770.
        objID = 19760;
        nextObjID = 19770;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Ten baggage-handling upgrades anywhere.
        sub.Add(new SubObjective(false, "Build 10 baggage handling upgrades for your modern terminals", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalBaggage }, 10 }));
        // Ten extra check-in upgrades anywhere. Entry 19890 later asks for five of the same type,
        // so a player already past this goal meets that one at once.
        sub.Add(new SubObjective(false, "Build 10 extra check-in upgrades for your modern terminals", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalExtraCheckin }, 10 }));


        // Credits "25000". The photo has no offset or tilt.
        era1Objectives.Add(new Objective(objID, //ID
                                              1976, //Unlocked rank
                                              sub, //Subobjectives
                                              1976, //Reward credits
                                              "Faster and more service", //Title
                                              "You will need to invest worldwide in extra services and capacity, such as extra baggage handling and check-in counters.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_1976_photo1, new Vector2(0, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion
        #region OBJECTIVE 54

        // Entry 19770 links to 19780.
        objID = 19770;
        nextObjID = 19780;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // fitnessSpa, count 1 at "AMS".
        sub.Add(new SubObjective(false, "Build a fitness spa in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.fitnessSpa }, 1, "AMS" }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1977, //Unlocked rank
                                              sub, //Subobjectives
                                              1977, //Reward credits
                                              "Relax and fly", //Title
                                              "Your passengers could do with a more relaxing environment. Why don't you invest in a fitness spa?", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null),//Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion


        #region OBJECTIVE 55

        // Entry 19780 links to 19790.
        objID = 19780;
        nextObjID = 19790;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Ten restaurant buildings anywhere.
        sub.Add(new SubObjective(false, "Build 10 fast food restaurants around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.restaurant }, 10 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1978, //Unlocked rank
                                              sub, //Subobjectives
                                              1978, //Reward credits
                                              "Turn on, tune in, drop out", //Title
                                              "Your passengers could be even more comfortable and relaxed with a fast food restaurant.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion
        #region OBJECTIVE 56

        // Entry 19790 links to 19800.
        objID = 19790;
        nextObjID = 19800;
        rewardCredits = 10000;

        sub = new List<SubObjective>();
        // Five tax-free service-centre upgrades anywhere.
        sub.Add(new SubObjective(false, "Build 5 tax-free stations around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.serviceCenterTaxFree }, 5 }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1979, //Unlocked rank
                                              sub, //Subobjectives
                                              1979, //Reward credits
                                              "Increase your income", //Title
                                              "Perhaps your passengers would like to shop while in the air. Tax-free stations are a service centre upgrade that allows this to happen.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion


        #region OBJECTIVE 57

        // Entry 19800 links to 19810.
        objID = 19800;
        nextObjID = 19810;
        rewardCredits = 11000;

        sub = new List<SubObjective>();
        // Ten crew centres anywhere. Entry 19910's flight simulators use a separate type,
        // crewCenterFlightSim.
        sub.Add(new SubObjective(false, "Build 10 crew centres around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.crewCenter }, 10 }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1980, //Unlocked rank
                                              sub, //Subobjectives
                                              1980, //Reward credits
                                              "Training and schooling", //Title
                                              "If your ground and air personnel are better trained, you can provide safer and more efficient services.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description 
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 58

        // Entry 19810 links to 19820.
        objID = 19810;
        nextObjID = 19820;
        rewardCredits = 12000;

        sub = new List<SubObjective>();
        // Ten ILS upgrades anywhere. The task text ties them to stormy weather, which the rain
        // setting of the Objective below provides.
        sub.Add(new SubObjective(false, "Build 10 ILS upgrades around the world to deal with stormy weather", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerILS }, 10 }));


        // Rain over the shared 11-code list, highlight false, the same weather trio as entry
        // 19490.
        era1Objectives.Add(new Objective(objID, //ID
                                              1981, //Unlocked rank
                                              sub, //Subobjectives
                                              1981, //Reward credits
                                              "Stormy summer II", //Title
                                              "Instrument landing systems (ILS) help airplanes to safely land and take off, even in the worst of weather.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.rain, 
                                              new string[] { "AMS", "PAR", "GVA", "VIE", "BER", "CPA", "OSL", "STO", "HEL", "IEV", "MOW" },
                                              false
                                         ));
        #endregion

        #region OBJECTIVE 59

        // Entry 19820 links to 19830.
        objID = 19820;
        nextObjID = 19830;
        rewardCredits = 13000;

        sub = new List<SubObjective>();
        // Five theme parks anywhere.
        sub.Add(new SubObjective(false, "Build 5 theme parks around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.themePark }, 5 }));


        // Airplane reward "A310", which the next entry counts. The plane icon sits at (-50, -50).
        era1Objectives.Add(new Objective(objID, //ID
                                              1982, //Unlocked rank
                                              sub, //Subobjectives
                                              1982, //Reward credits
                                              "Having fun", //Title
                                              "Airports around the world are investing in making a passenger's time on the ground as comfortable and entertaining as possible.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "A310") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_a310, new Vector2(0, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, -50) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion
        #region OBJECTIVE 60

        // Entry 19830 links to 19840.
        objID = 19830;
        nextObjID = 19840;
        rewardCredits = 14000;

        sub = new List<SubObjective>();
        // hasPlane with "A310" and count 2. The code must match the reward string above.
        sub.Add(new SubObjective(false, "Have 2 Airbus a310 airplanes in your network", PlayerObjectiveType.hasPlane, new object[] { "A310", 2 }));


        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1983, //Unlocked rank
                                              sub, //Subobjectives
                                              1983, //Reward credits
                                              "A modern fleet", //Title
                                              "You will need to invest in new planes regularly.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1983",
                                              "RALTAVEL introduces a new ladies' uniform designed by the house of Nina Ricci.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                         ));
        #endregion


        #region OBJECTIVE 61

        // Entry 19840 links to 19850.
        objID = 19840;
        nextObjID = 19850;
        rewardCredits = 16000;

        sub = new List<SubObjective>();
        // Earnings target 250000. Entries 19930 and 19980 reuse the same figure.
        sub.Add(new SubObjective(false, "Earn 250,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 250000 }));


        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1984, //Unlocked rank
                                              sub, //Subobjectives
                                              1984, //Reward credits
                                              "Make money", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1984",
                                              "The entire RALTAVEL workforce gathers in a huge hangar for a session motivating them to help make RALTAVEL one of the top 3 airlines in the world. Captained by Jan Plesman, the grandson of Albert Plesman.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 62

        // Entry 19850 links to 19860.
        objID = 19850;
        nextObjID = 19860;
        rewardCredits = 18000;

        sub = new List<SubObjective>();
        // hasAirportTotal with 14. The task text has a double space before "airports"; it is
        // stored and printed as written.
        sub.Add(new SubObjective(false, "Have 14  airports in your network", PlayerObjectiveType.hasAirportTotal, new object[] { 14 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1985, //Unlocked rank
                                              sub, //Subobjectives
                                              1985, //Reward credits
                                              "Expand your network", //Title
                                              "You can now cover the globe, so expand your landing rights to new and exciting destinations.  Airports with more outgoing connections will be more popular.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1985",
                                              "RALTAVEL is voted 'Airline of the Year'. ",  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), -0f, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 63

        // Entry 19860 links to 19870.
        objID = 19860;
        nextObjID = 19870;
        rewardCredits = 20000;

        sub = new List<SubObjective>();
        // hasAirport with "MEX".
        sub.Add(new SubObjective(false, "Add Mexico City to your network", PlayerObjectiveType.hasAirport, new object[] { "MEX" }));
        // hasAirport with "AUA". Each code is its own sub-goal rather than both sharing one array.
        sub.Add(new SubObjective(false, "Add Aruba to your network", PlayerObjectiveType.hasAirport, new object[] { "AUA" }));


        // Airplane reward "B737" with the plane icon at (300, 300).
        era1Objectives.Add(new Objective(objID, //ID
                                              1986, //Unlocked rank
                                              sub, //Subobjectives
                                              1986, //Reward credits
                                              "Beach party", //Title
                                              "Your passengers might enjoy a trip to the sun.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1986",
                                              "RALTAVEL is voted 'Airline of the Year'. ",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "B737"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_737, new Vector2(0, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(300, 300) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 64

        // Entry 19870 links to 19880.
        objID = 19870;
        nextObjID = 19880;
        rewardCredits = 22000;

        sub = new List<SubObjective>();
        // Same classification-then-count layout as entry 19310, raised from 10 to 25. This call
        // passes advisor text and a sprite even though its int is 0.
        sub.Add(new SubObjective(false,"Own 25 profitable airplanes", PlayerObjectiveType.hasPlaneByMoneyMaking, new object[] { MoneyMakingClassification.profitable, 25 }, 0, "The money icon on an airplane shows if it is making profit. Green is profitable, red means it's making a loss.", AMCore.Instance.libraries.interfaceGUI.about_income));

        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1987, //Unlocked rank
                                              sub, //Subobjectives
                                              1987, //Reward credits
                                              "Turning a profit", //Title
                                              "Every airplane is either profitable or loss-making. This is indicated by a green or red money icon.",//Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null, //Era
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 65

        // Entry 19880 links to 19890.
        objID = 19880;
        nextObjID = 19890;
        rewardCredits = 24000;

        sub = new List<SubObjective>();
        // hasAirportByHappyness puts the count first and the classification second ({10, happy}),
        // the reverse of hasPlaneByMoneyMaking. The enum is spelt HappinessClassification while
        // the objective type reads hasAirportByHappyness; both names are used as declared.
        sub.Add(new SubObjective(false, "Have 10 destinations with a high happiness rating", PlayerObjectiveType.hasAirportByHappyness, new object[] { 10, HappinessClassification.happy }, 0, "Add more service buildings to increase happiness rating of the passengers. This will prompt more first class passengers to travel with your airline.", AMCore.Instance.libraries.interfaceGUI.about_luxury));

        // The description string is identical to the sub-goal's advisor text above, so both appear
        // in PrintObjContent's output.
        era1Objectives.Add(new Objective(objID, //ID
                                              1988, //Unlocked rank
                                              sub, //Subobjectives
                                              1988, //Reward credits
                                              "First Class passengers", //Title
                                              "Add more service buildings to increase happiness rating of the passengers. This will prompt more first class passengers to travel with your airline.",//Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1988", //Era
                                              "When the Dutch national football team won the European Cup, RALTAVEL for once replaced its blue with orange in honour of these national heroes.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 66

        // Entry 19890 links to 19900.
        objID = 19890;
        nextObjID = 19900;
        rewardCredits = 26000;

        sub = new List<SubObjective>();
        // Five extra check-in upgrades anywhere, fewer than the ten entry 19760 already required.
        sub.Add(new SubObjective(false, "Have 5 extra check-in upgrades around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalExtraCheckin }, 5 }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1989, //Unlocked rank
                                              sub, //Subobjectives
                                              1989, //Reward credits
                                              "Waiting in line", //Title
                                              "Passengers hate to wait in line. Building extra check-in stations will increase their happiness.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1989",
                                              "A week after the fall of the Berlin Wall, RALTAVEL launches service to Dresden in the former DDR.",   //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 67

        // Entry 19900 links to 19910.
        objID = 19900;
        nextObjID = 19910;
        rewardCredits = 28000;

        sub = new List<SubObjective>();
        // Ten medical-station upgrades anywhere.
        sub.Add(new SubObjective(false, "Have 10 medical stations around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.securityCenterMedicalStation }, 10 }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1990, //Unlocked rank
                                              sub, //Subobjectives
                                              1990, //Reward credits
                                              "Medical support", //Title
                                              "Airports need to be prepared for any situation. Passengers will feel and be safer with medical services available..", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 68

        // Entry 19910 links to 19920.
        objID = 19910;
        nextObjID = 19920;
        rewardCredits = 30000;

        sub = new List<SubObjective>();
        // Five flight simulators anywhere.
        sub.Add(new SubObjective(false, "Own 5 flight simulators around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.crewCenterFlightSim }, 5 }));


        // Both era slots filled; credits "5000".
        era1Objectives.Add(new Objective(objID, //ID
                                              1991, //Unlocked rank
                                              sub, //Subobjectives
                                              1991, //Reward credits
                                              "It's all a game", //Title
                                              "Flight simulators are extremely important to effectively train your pilots and ground crew.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1991",
                                              "RALTAVEL is the first airline on the European continent to launch a customer loyalty programme. It is called 'Flying Dutchman'.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 69

        // Entry 19920 links to 19930.
        objID = 19920;
        nextObjID = 19930;
        rewardCredits = 35000;

        sub = new List<SubObjective>();
        // Three reinforced runways of either length at "AMS". Plain tarmac is not accepted.
        sub.Add(new SubObjective(false, "Build 3 modern, reinforced long runways in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.runwayReinforced, AirportEntityType.runwayReinforcedLong }, 3, "AMS" }));
        // Six modern terminals at "AMS". Old terminals are left out of the array.
        sub.Add(new SubObjective(false, "Have 6 modern terminals in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalModern }, 6, "AMS" }));
        // Twelve gates at "AMS", counting modern and old alike.
        sub.Add(new SubObjective(false, "Have 12 gates in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.terminalGateModern, AirportEntityType.terminalGateOld }, 12, "AMS" }));
        // The hasConnectionFrom layout of entry 19280, raised to 12. This entry has four
        // sub-goals, more than any other.
        sub.Add(new SubObjective(false, "Have 12 connections from Amsterdam to other destinations", PlayerObjectiveType.hasConnectionFrom, new object[] { ObjectiveConnectionsType.all, "AMS", 12 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1992, //Unlocked rank
                                              sub, //Subobjectives
                                              1992, //Reward credits
                                              "Create a hub", //Title
                                              "Hub airports are airports that serve as a centre for your network. They offer numerous connections and many services. Amsterdam is a natural hub for your network, but there could be others.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 70

        // Entry 19930 links to 19940.
        objID = 19930;
        nextObjID = 19940;
        rewardCredits = 40000;

        sub = new List<SubObjective>();
        // Earnings target 250000. The foggy season in the task text comes from the Objective's
        // weather argument, not from this sub-goal.
        sub.Add(new SubObjective(false, "Earn 250,000 credits in a foggy season", PlayerObjectiveType.hasCreditsEarned, new object[] { 250000 }));


        // The only fog entry. It uses the second airport list, with 10 codes including "LON",
        // "CPH", "NYC" and "YYZ", and highlight true.
        era1Objectives.Add(new Objective(objID, //ID
                                              1993, //Unlocked rank
                                              sub, //Subobjectives
                                              1993, //Reward credits
                                              "Foggy season", //Title
                                              "Fog is playing havoc with your services. Deal with the disruptions.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1993",
                                              "For the first time in its history, RALTAVEL transports more than 10 million passengers in a single year. Since its first flight on 17 May 1920, RALTAVEL has carried more than 155 million passengers.",  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.fog, 
                                              new string[] { "AMS", "PAR", "LON", "BER", "HEL", "OSL", "CPH", "MOW", "NYC", "YYZ" },
                                              true
                                          ));
        #endregion


        #region OBJECTIVE 71

        // Entry 19940 links to 19950.
        objID = 19940;
        nextObjID = 19950;
        rewardCredits = 45000;

        sub = new List<SubObjective>();
        // The only four-element hasPlane array: "all", 25, false, false. The two trailing booleans
        // appear nowhere else, so their meaning cannot be read from this data.
        sub.Add(new SubObjective(false, "Own at least 25 airplanes", PlayerObjectiveType.hasPlane, new object[] { "all", 25, false, false }));


        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1994, //Unlocked rank
                                              sub, //Subobjectives
                                              1994, //Reward credits
                                              "Bigger fleets", //Title
                                              "Your fleet is growing. Make sure it's large enough to service your network.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1994",
                                              "RALTAVEL and Northwest Airlines introduce World Business Class.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 72

        // Entry 19950 links to 19960.
        objID = 19950;
        nextObjID = 19960;
        rewardCredits = 50000;

        sub = new List<SubObjective>();
        // hasAirport with "TYO".
        sub.Add(new SubObjective(false, "Add Tokyo to your network", PlayerObjectiveType.hasAirport, new object[] { "TYO" }));


        // Airplane reward "B767". The decoration is offset (50, 0), and the plane icon sits at
        // (300, 320).
        era1Objectives.Add(new Objective(objID, //ID
                                              1995, //Unlocked rank
                                              sub, //Subobjectives
                                              1995, //Reward credits
                                              "Asian tigers", //Title
                                              "You need to focus on the Asian market. Add more destinations in Asia.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1995",
                                              "RALTAVEL introduces the Boeing 767-300ER.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "B767"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_767, new Vector2(50, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(300, 320) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 73

        // Entry 19960 links to 19970.
        objID = 19960;
        nextObjID = 19970;
        rewardCredits = 55000;

        sub = new List<SubObjective>();
        // Earnings target 500000.
        sub.Add(new SubObjective(false, "Earn 500,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 500000 }));


        // Credits "100000", written without the trailing comma inside the Reward array.
        era1Objectives.Add(new Objective(objID, //ID
                                              1996, //Unlocked rank
                                              sub, //Subobjectives
                                              1996, //Reward credits
                                              "Make money", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1996",
                                              "RALTAVEL acquires 26% share in Kenya Airways.",  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "100000") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 74

        // Entry 19970 links to 19980.
        objID = 19970;
        nextObjID = 19980;
        rewardCredits = 60000;
        sub = new List<SubObjective>();
        // The same modern-tower, every-airport sub-goal as the first one of entry 19570. A player
        // who met it then and kept the towers meets it again here.
        sub.Add(new SubObjective(false, "Have a modern air traffic control tower at every airport", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.controlTowerModern } }));


        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1997, //Unlocked rank
                                              sub, //Subobjectives
                                              1997, //Reward credits
                                              "ATC upgrade", //Title
                                              "You will need modern air traffic control towers (ATCs) at all airports to be able to operate properly.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1997",
                                              "RALTAVEL and Northwest Airlines sign a long-term commercial and operational joint-venture agreement.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 75

        // Entry 19980 links to 19990.
        objID = 19980;
        nextObjID = 19990;
        rewardCredits = 65000;

        sub = new List<SubObjective>();
        // Earnings target 250000. It is lower than entry 19960's 500000, since the targets are set
        // per entry.
        sub.Add(new SubObjective(false, "Earn 250,000 credits during a season of rough weather", PlayerObjectiveType.hasCreditsEarned, new object[] { 250000 }));


        // Rain over the 10-code list with highlight true. Entries 19930 and 20080 use the same
        // list and highlight with fog and snow.
        era1Objectives.Add(new Objective(objID, //ID
                                              1998, //Unlocked rank
                                              sub, //Subobjectives
                                              1998, //Reward credits
                                              "Stormy summer III", //Title
                                              "Instrument landing systems (ILS) help airplanes to safely land and take off, even in the worst of weather.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1998",
                                              "The Flying Dutchman loyalty programme welcomes its millionth member.",   //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.rain, 
                                              new string[] { "AMS", "PAR", "LON", "BER", "HEL", "OSL", "CPH", "MOW", "NYC", "YYZ" },
                                              true
                                          ));
        #endregion

        #region OBJECTIVE 76

        // Entry 19990 links to 20000.
        objID = 19990;
        nextObjID = 20000;
        rewardCredits = 70000;

        sub = new List<SubObjective>();
        // Earnings target 500000.
        sub.Add(new SubObjective(false, "Earn 500,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 500000 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              1999, //Unlocked rank
                                              sub, //Subobjectives
                                              1999, //Reward credits
                                              "Make money", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "1999",
                                              "Establishment of RALTAVEL AirCares, a PR and fundraising platform for charities that support underprivileged children around the world.",  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 77

        // Entry 20000 links to 20010.
        objID = 20000;
        nextObjID = 20010;
        rewardCredits = 80000;

        sub = new List<SubObjective>();
        // hasAirportWith with a count but no trailing flag: 10 airports that have an online
        // check-in upgrade. The count here is of airports, unlike the per-airport counts with true
        // in entries 19630 and 20030.
        sub.Add(new SubObjective(false, "Have 10 airports with an online check-in upgrade", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.corporateOfficesOnlineCheckin }, 10 }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2000, //Unlocked rank
                                              sub, //Subobjectives
                                              2000, //Reward credits
                                              "The world goes online", //Title
                                              "Online check-in has arrived. Build it to improve your terminals. You can only build these if you have a Corperate Headquarters. Remember you can only build 2 upgrades per Headquarter.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2000",
                                              "RALTAVEL presents a new men's uniform for the first time in 27 years. ",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 78

        // Entry 20010 links to 20020.
        objID = 20010;
        nextObjID = 20020;
        rewardCredits = 85000;

        sub = new List<SubObjective>();
        // hasAirportWith with count 5 and no flag, the same two-element shape as the previous
        // entry, applied to skate parks.
        sub.Add(new SubObjective(false, "Have 5 skate parks around the world", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.skatePark }, 5 }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2001, //Unlocked rank
                                              sub, //Subobjectives
                                              2001, //Reward credits
                                              "Skate park", //Title
                                              "People love to be entertained at the airport. Build some skate parks at destinations you want to become more popular.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 79

        // Entry 20020 links to 20030.
        objID = 20020;
        nextObjID = 20030;
        rewardCredits = 90000;

        sub = new List<SubObjective>();
        // hotel, count 1 at "AMS". Entry 20060 later asks for 20 anywhere.
        sub.Add(new SubObjective(false, "Have a hotel in Amsterdam", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hotel }, 1, "AMS" }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2002, //Unlocked rank
                                              sub, //Subobjectives
                                              2002, //Reward credits
                                              "Sleeping over", //Title
                                              "Passengers in transit need to have a comfortable place to stay. Make sure your airports have hotels.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2002",
                                              "RALTAVEL announces the first phase of a fleet renewal programme for its intercontinental aircraft.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 80

        // Entry 20030 links to 20040.
        objID = 20030;
        nextObjID = 20040;
        rewardCredits = 95000;

        sub = new List<SubObjective>();
        // Three-element hasAirportWith, like entry 19630: two hangars of either type at every
        // airport, with the trailing true.
        sub.Add(new SubObjective(false, "Have 2 maintenance hangars at every airport", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.hangarModern, AirportEntityType.hangarOld }, 2, true }));


        // Credits "5000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2003, //Unlocked rank
                                              sub, //Subobjectives
                                              2003, //Reward credits
                                              "Major maintenance", //Title
                                              "The more maintenance buildings you have, the lower your maintenance costs.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2003",
                                              "The first female captain for the Boeing 747-400 completes her training and returns to active service. RALTAVEL now has female captains working on all its aircraft types.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "5000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion

        #region OBJECTIVE 81

        // Entry 20040 links to 20050.
        objID = 20040;
        nextObjID = 20050;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Only the modern fuel-station upgrade counts, at every airport. The old variant accepted
        // in entry 19370 is not in this array.
        sub.Add(new SubObjective(false, "Have a bio fuel hangar upgrade at every airport", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.hangarModernFuelStation } }));


        // Airplane reward "B777" with the plane icon at (0, 0) and the decoration offset (-20, 0).
        era1Objectives.Add(new Objective(objID, //ID
                                              2004, //Unlocked rank
                                              sub, //Subobjectives
                                              2004, //Reward credits
                                              "Bio fuel", //Title
                                              "The environmental impact of air travel can be reduced, such as by building bio fuel stations.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2004",
                                              "Air France and RALTAVEL agree to merge and aim to build Europe's most successful airline group.",  //Era description    
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "B777") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_777, new Vector2(-20, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(0, 0) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 82

        // Entry 20050 links to 20060.
        objID = 20050;
        nextObjID = 20060;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Earnings target 1000000, the largest in the chain. Entries 20070 and 20100 repeat it.
        sub.Add(new SubObjective(false, "Earn 1,000,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 1000000 }));


        // Credits "75000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2005, //Unlocked rank
                                              sub, //Subobjectives
                                              2005, //Reward credits
                                              "A profitable network", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2005",
                                              "Air France RALTAVEL is named Airline of the Year 2005 by the leading international aviation magazine Air Transport.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "75000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 83

        // Entry 20060 links to 20070.
        objID = 20060;
        nextObjID = 20070;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Twenty hotels anywhere, with no airport code.
        sub.Add(new SubObjective(false, "Have 20 hotels around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.hotel }, 20 }));


        // Credits "75000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2006, //Unlocked rank
                                              sub, //Subobjectives
                                              2006, //Reward credits
                                              "Sleeping over II", //Title
                                              "Passengers in transit need to have a comfortable place to stay. Make sure your airports have hotels.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2006",
                                              "RALTAVEL becomes the world's first airline to introduce self-service transfer machines.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "75000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 84

        // Entry 20070 links to 20080.
        objID = 20070;
        nextObjID = 20080;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Earnings target 1000000 again, the same as entry 20050.
        sub.Add(new SubObjective(false, "Earn 1,000,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 1000000 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2007, //Unlocked rank
                                              sub, //Subobjectives
                                              2007, //Reward credits
                                              "A profitable network", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2007",
                                              "RALTAVEL begins a unique partnership with the Worldwide Fund for Nature. Reaching agreements on limiting CO2 emissions, the 2 partners aim to spread the word that there are alternative ways of doing business, even for the airline industry.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 85

        // Entry 20080 links to 20090.
        objID = 20080;
        nextObjID = 20090;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Earnings target 500000. The rough weather in the task text comes from the snow setting
        // below.
        sub.Add(new SubObjective(false, "Earn 500,000 credits during a season of rough weather", PlayerObjectiveType.hasCreditsEarned, new object[] { 500000 }));


        // Snow over the 10-code list with highlight true. The airplane reward "E190" is one of the
        // two models entry 20120 later counts.
        era1Objectives.Add(new Objective(objID, //ID
                                              2008, //Unlocked rank
                                              sub, //Subobjectives
                                              2008, //Reward credits
                                              "Stormy summer IV", //Title
                                              "Instrument landing systems (ILS) help airplanes to safely land and take off, even in the worst of weather.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2008",
                                              " First scheduled flight to Edinburgh with an Embraer 190 by RALTAVEL Cityhopper.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "E190") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_embrear, new Vector2(0, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(320, 280) }), //Techtree decorations
                                              WeatherCondition.snow, 
                                              new string[] { "AMS", "PAR", "LON", "BER", "HEL", "OSL", "CPH", "MOW", "NYC", "YYZ" },
                                              true
                                          ));
        #endregion

        #region OBJECTIVE 86

        // Entry 20090 links to 20100.
        objID = 20090;
        nextObjID = 20100;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Five theatres anywhere.
        sub.Add(new SubObjective(false, "Have 5 theatres around the world", PlayerObjectiveType.hasBuilding, new object[] { new AirportEntityType[] { AirportEntityType.theatre }, 5 }));


        // Credits "2500" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2009, //Unlocked rank
                                              sub, //Subobjectives
                                              2009, //Reward credits
                                              "Popular destinations", //Title
                                              "You can upgrade the popularity of destinations by building theatres, museums and other special buildings.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              "2009",
                                              "RALTAVEL and Air France jointly introduce the digital boarding pass. Passengers can now also check in with their cell phone, PDA or Blackberry.",  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "2500"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 87

        // Entry 20100 links to 20110.
        objID = 20100;
        nextObjID = 20110;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Earnings target 1000000, the third time it appears.
        sub.Add(new SubObjective(false, "Earn 1,000,000 credits", PlayerObjectiveType.hasCreditsEarned, new object[] { 1000000 }));


        // Credits "50000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2010, //Unlocked rank
                                              sub, //Subobjectives
                                              2010, //Reward credits
                                              "Make money", //Title
                                              "You need a healthy financial base for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "50000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 88

        // Entry 20110 links to 20120.
        objID = 20110;
        nextObjID = 20120;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // Only the long reinforced runway counts, at every airport. The shorter reinforced type
        // accepted in entry 19580 no longer does.
        sub.Add(new SubObjective(false, "Have a long reinforced runway at every airport", PlayerObjectiveType.hasAirportWith, new object[] { new AirportEntityType[] { AirportEntityType.runwayReinforcedLong } }));


        // Airplane reward "B787", which the next entry counts. Its icon sits at (-50, 300).
        era1Objectives.Add(new Objective(objID, //ID
                                              2011, //Unlocked rank
                                              sub, //Subobjectives
                                              2011, //Reward credits
                                              "Upgrade your runways", //Title
                                              "Long runways are required to land the biggest of modern jets.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history  
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "B787") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_787, new Vector2(0, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, 300) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 89

        // Entry 20120 links to 20130.
        objID = 20120;
        nextObjID = 20130;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // hasPlane with "B787" and 10, the code unlocked by the previous entry.
        sub.Add(new SubObjective(false, "Have 10 Boeing 787 airplanes in your fleet", PlayerObjectiveType.hasPlane, new object[] { "B787", 10 }));
        // hasPlane with "E190" and 5, the code unlocked by entry 20080. Both model strings must
        // match their reward literals.
        sub.Add(new SubObjective(false, "Have 5 Embraer 190 airplanes in your fleet", PlayerObjectiveType.hasPlane, new object[] { "E190", 5 }));


        // Airplane reward "A330" with the plane icon at (-50, -50). No later sub-goal in this list
        // names "A330".
        era1Objectives.Add(new Objective(objID, //ID
                                              2012, //Unlocked rank
                                              sub, //Subobjectives
                                              2012, //Reward credits
                                              "More efficient fleet", //Title
                                              "Make sure your fleet has the most modern and cost-effective airplanes.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.airplane, "A330") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_unlock_a330, new Vector2(0, 0), 0, new string[] { AMCore.Instance.libraries.interfaceGUI.unlock_new_plane }, new Vector2[] { new Vector2(-50, -50) }), //Techtree decorations
                                              WeatherCondition.good, 
                                              null,
                                              false
                                          ));
        #endregion


        #region OBJECTIVE 90

        // Entry 20130 links to 20140, the last ID in the chain.
        objID = 20130;
        nextObjID = 20140;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // hasAirportTotal with 18, the largest network-size target.
        sub.Add(new SubObjective(false, "Have 18 airports in your network", PlayerObjectiveType.hasAirportTotal, new object[] { 18 }));


        // Credits "25000" and the missing-photo default.
        era1Objectives.Add(new Objective(objID, //ID
                                              2013, //Unlocked rank
                                              sub, //Subobjectives
                                              2013, //Reward credits
                                              "Prepare for the future", //Title
                                              "You will need a large network to be prepared for the future.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description   
                                              null,
                                              true,//Has timeline
                                              false,//Has history 
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { nextObjID },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "25000"), }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, new Vector2(80, 0), 0, null, null), //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion
        #region OBJECTIVE 91

        // Final entry 20140. It passes an empty next-ID array below, so nothing follows it in the
        // chain.
        objID = 20140;
        nextObjID = 20140;
        rewardCredits = 100000;

        sub = new List<SubObjective>();
        // The only hasDoneAction sub-goal. Its parameter is a single text string rather than a
        // code or a count.
        sub.Add(new SubObjective(false, "Continue playing", PlayerObjectiveType.hasDoneAction, new object[] { "Just continue playing..." }));

        // The only chain entry with an empty next-ID array and a null decoration. Its credits
        // reward, "1000000", is the largest single reward in the list.
        era1Objectives.Add(new Objective(objID, //ID
                                              2014, //Unlocked rank
                                              sub, //Subobjectives
                                              2014, //Reward credits
                                              "Present Day", //Title
                                              "You have reached the future. What you do from here on is up to you! Experience and build the future of air travel yourself.", //Description
                                              null,
                                              null,//Benchmark
                                              null,
                                              null,
                                              null,
                                              null,  //Era description  
                                              null,
                                              true,//Has timeline
                                              false,//Has history   
                                              false,  //Quick done
                                              true, //Unlocked by default
                                              false, //Callback when returning
                                              new int[] { },
                                              new RewardData(new Reward[] { new Reward(RewardType.credits, "1000000") }, false, false, false, null, null, null),
                                              null, //Special features
                                              null, //Special progress
                                              null,
                                              null, //Techtree decorations
                                              WeatherCondition.good,  
                                              null,
                                              false
                                          ));
        #endregion



        // END ERA 2

        #endregion


        objectives = era1Objectives;
    }

    /// <summary>
    /// Writes out the texts of every chain entry as "key;value" lines, one per line. Each key joins
    /// "Objective", the entry ID and a field name. For example, entry 19191's first sub-goal
    /// produces a line starting "Objective19191Sub1Title;" followed by its task. The text is built
    /// in full and logged only when the log level allows.
    /// </summary>
    public void PrintObjContent()
    {
        // Starts empty. If `objectives` held no entries, the loop would add nothing and the log
        // call would get an empty string.
        string output = string.Empty;
        // Walks `objectives` only, so the bankruptcy entry's texts never appear in this output.
        foreach (Objective objective in objectives)
        {
            // The title is read without a null check, so every entry must have one, and all
            // entries built above do. Each newline is replaced by a backslash followed by n so
            // that a value never spans two output lines; "a\nb" is written as a\nb with a literal
            // backslash.
            output += "Objective" + objective.ID + "Title;" + objective.title.Replace('\n'.ToString(), "\\n") + "\n";
            // A null or empty description writes no line at all, so the output never contains a
            // Description key with an empty value.
            if (objective.description != null && objective.description.Length > 0)
            {
                // Same newline escaping as the title. Descriptions with \n pairs become \n\n
                // written as four plain characters.
                output += "Objective" + objective.ID + "Description;" + objective.description.Replace('\n'.ToString(), "\\n") + "\n";
            }

            // Sub-goal counter per entry. It restarts at 1 for each objective, so keys are Sub1,
            // Sub2 and so on inside every entry.
            int id = 1;
            // Emits sub-goals in the order the Objective hands them back.
            foreach (SubObjective submission in objective.subobjectives)
            {
                // The task is read without a null check, so a sub-goal with a null task would
                // throw a NullReferenceException here and stop the whole printout.
                output += "Objective" + objective.ID + "Sub" + id + "Title;" + submission.task.Replace('\n'.ToString(), "\\n") + "\n";
                // Only null is filtered here, not empty, so an empty advisor text still writes a
                // Description line with nothing after the semicolon. This differs from the
                // objective-level checks.
                if (submission.advisorText != null)
                {
                    // Shares the current counter with the Title line above, so both keys for one
                    // sub-goal carry the same number.
                    output += "Objective" + objective.ID + "Sub" + id + "Description;" + submission.advisorText.Replace('\n'.ToString(), "\\n") + "\n";
                }
                // Incremented after both lines of a sub-goal. Entry 19920, with four sub-goals,
                // therefore produces keys Sub1 to Sub4.
                id++;
            }
            // Unlike the sub-goal advisor text, both null and empty values are skipped for this
            // timeline field.
            if (objective.tip_title != null && objective.tip_title.Length > 0)
            {


                // Written under the TimelineTitle key with the same newline escaping.
                output += "Objective" + objective.ID + "TimelineTitle;" + objective.tip_title.Replace('\n'.ToString(), "\\n") + "\n";

            }
            // Same null-or-empty guard for the timeline description.
            if (objective.tip_description != null && objective.tip_description.Length > 0)
            {
                // Written under the TimelineDescription key. A semicolon inside any value is
                // written as is; only newlines are escaped.
                output += "Objective" + objective.ID + "TimelineDescription;" + objective.tip_description.Replace('\n'.ToString(), "\\n") + "\n";

            }
        }

        // The string is built on every call. This check only decides whether it is logged, at
        // level 3 or above.
        if (DebugMaster.LOGS_LEVEL >= 3)
        {
            // Unity's Debug.Log sends the whole accumulated text as a single console message.
            Debug.Log(output);
        }
    }
}
