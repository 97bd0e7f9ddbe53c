/*
 * Holds one objective's subobjectives, texts, images, unlock list, building locks and forced
 * weather, and drives its lifecycle against the HUD, advisor, tech tree and weather systems.
 * Setting active to true runs activateObjective, which applies locks and weather, rebuilds the
 * checklist and shows advice for the first unfinished subobjective. checkSubObjectives is polled
 * to update each subobjective's fraction and move the advice on. The completed getter counts done
 * subobjectives, raises OnObjectiveDone for their unlocks and refreshes the checklist and progress
 * bar. Setting done to true triggers setObjectiveDone once, and deactivate lifts the locks and
 * resets the weather.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Garvavik;

public class Objective
{
    [Savable]
    private int _objective_ID;

    /// <summary>
    /// The price to buy this objective in free-to-play mode, read by the checklist through
    /// priceForThisObjective.
    /// </summary>
    private int _objectivePrice;               

    [Savable]
    private List<SubObjective> _subObjectives;

    [Savable]
    private bool _active;

    [Savable]
    private bool _hidden;

    [Savable]
    private bool _prio;
    
    [Savable]
    private bool _forceShow;

    [Savable]
    private bool _hiddenSuccess;

    [Savable]
    private bool _done;

    [Savable]
    private bool _selected;
    
    [Savable]
    private bool _unlockedInTimeline;

    [Savable]
    public int creditsEarned = 0;

    private int _year;
    
    // titles
    private string _objective_start_title;
    private string _objective_end_title;
    private string _objective_tip_title;

    // descriptions
    private string _objective_start_description;
    private string _objective_end_description;
    private string _objective_tip_description;

    // pictures
    private Texture2D _objective_start_img;
    private Texture2D _objective_end_img;
    private Texture2D _objective_tip_img;

    // rewards
    private int[] _unlocksObjective;
    private RewardData _rewardData;

    //ignore and lock buildings from techtreemanager
    private AirportEntityType[] _lockedBuildings;
    private int[] _lockedAmounts;
    private string[] _lockedAirports;

    //forced weather
    private WeatherCondition _forcedWeatherCondition;
    private string[] _forcedWeatherCitys;
    private bool _forceGoodWeatherAfter;

    /// <summary>
    /// Counts subobjectives completed by checkSubObjectives, and is decremented when a
    /// credits-earned subobjective is reverted.
    /// </summary>
    private int numObjectivesCompleted = 0;

    /// <summary>
    /// Raised with done and an objective ID to unlock, or with -1 when checkNextObjective finds no
    /// unlock list.
    /// </summary>
    public ObjectiveEvent OnObjectiveDone;

    [Savable]
    public TechtreeDecorationData techtreeDecorationData;

    [Savable]
    public float activationTimeStamp = -1f;
    
    public HelpArrow currentHelpArrow;

	/// <summary>
	/// Set by forceCompleteSubobjectives; stops checkSubObjectives from reverting credits-earned
	/// subobjectives.
	/// </summary>
	private bool forceCompleted;

    /// <summary>
    /// Stores the definition data. _active is assigned directly, so activateObjective does not run
    /// here; checkIfActivateAtStart handles objectives that start active.
    /// </summary>
    public Objective(int ID, int buyThisObjectiveFor, List<SubObjective> subObjectives, int year, string start_title, string start_description, Texture2D start_picture, 
                                                                                            string end_title, string end_description, Texture2D end_picture, 
                                                                                            string tip_title, string tip_description, Texture2D tip_picture, bool prio = false, bool forceShow = false, bool hidden = false, bool hiddenSuccess = false, bool active = false, 
                                                                                            int[] unlocksObjective = null, RewardData rewardData = null, AirportEntityType[] lockedBuildings = null, int[] lockedAmounts = null, string[] lockedAirports = null,
                                                                                            TechtreeDecorationData _techtreeDecorationData = null,
                                                                                            WeatherCondition weatherCondition = WeatherCondition.good, string[] weatherCitys = null, bool weatherAfterIsGood = false)
    {
        _objectivePrice = buyThisObjectiveFor;
        
        _objective_ID = ID;
        _subObjectives = subObjectives;
        _year = year;

        _objective_start_title = start_title;
        _objective_start_description = start_description;
        _objective_start_img = start_picture;

        _objective_end_title = end_title;
        _objective_end_description = end_description;
        _objective_end_img = end_picture;

        _objective_tip_title = tip_title;
        _objective_tip_description = tip_description;
        _objective_tip_img = tip_picture;

        _unlocksObjective = unlocksObjective;
        _active = active;
        _hidden = hidden;

        _prio = prio;
        _forceShow = forceShow;

        _hiddenSuccess = hiddenSuccess;

        _rewardData = rewardData;
        
        _lockedBuildings = lockedBuildings;
        _lockedAmounts = lockedAmounts;
        _lockedAirports = lockedAirports;

        techtreeDecorationData = _techtreeDecorationData;
        // A missing decoration falls back to the missing-photo texture, so techtreeDecorationData
        // is not null after construction.
        if(techtreeDecorationData == null)
        {
            techtreeDecorationData = new TechtreeDecorationData(AMCore.Instance.libraries.interfaceGUI.timeline_historical_missing_photo, Vector2.zero, 0f, null, null);            
        }


        // Weather fields are kept only when cities are given. Otherwise _forcedWeatherCitys stays
        // null, and activateObjective and deactivate skip the weather step.
        if(weatherCitys != null)
        {
            _forcedWeatherCondition = weatherCondition;
            _forcedWeatherCitys = weatherCitys;
            _forceGoodWeatherAfter = weatherAfterIsGood;
        }
       
    }

    /// <summary>
    /// For an objective already active at start, only the advice for the next unfinished
    /// subobjective is shown, and only if it is not hidden. The locks, weather and checklist setup
    /// in activateObjective are not run.
    /// </summary>
    public void checkIfActivateAtStart()
    {
        if (_active)
        {
            if (!hidden)
            {
                checkNextSubobjective();
            }
            else
            {
            }
        }
    }

    /// <summary>
    /// force sets done through the property, which triggers setObjectiveDone on the first change. A
    /// done objective raises OnObjectiveDone once per unlocked ID, or once with -1 when the list is
    /// null; an empty list raises nothing.
    /// </summary>
    public void checkNextObjective(bool force = false)
    {
        if (force)
        {
            done = true;
        }

        if (done)
        {
            if(_unlocksObjective != null)
            {
				if(_unlocksObjective.Length > 0)
				{
	                for (int i = 0; i < _unlocksObjective.Length; i++)
	                {
	                    if(OnObjectiveDone != null)
	                    {
	                        OnObjectiveDone("done", _unlocksObjective[i]);
	                    }
	                }
				}
            }
            else
            {
                if (OnObjectiveDone != null)
                {
                    OnObjectiveDone("done", -1);
                }
            }
        }
    }

    /// <summary>
    /// Runs when active is set to true. It logs, stamps the activation time, applies building
    /// locks, shows the done state if needed, rebuilds the objective bar and checklist, forces the
    /// weather and then shows advice.
    /// </summary>
    private void activateObjective()
    {
        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Objective started", year + ": " + title);

        if (activationTimeStamp < 0)
        {
            activationTimeStamp = GameTime.GlobalGameTime;
        }

        if (_lockedBuildings != null)
        {
            // An empty lock list is passed to the tech tree as null.
            if (_lockedBuildings.Length < 1)
            {
                _lockedBuildings = null;
            }

            TechtreeManager.Instance.lockAllBuildingsExcept(_lockedBuildings, _lockedAmounts, _lockedAirports);
        }

        // An objective that is already done shows its done state as soon as it is activated.
        if (_done)
        {
            setObjectiveDone();
        }

        AMCore.Instance.hudManager.topbar.objectiveBar.UpdateObjectiveBar(this);
        AMCore.Instance.hudManager.checklist.initSubobjectives(this);
        
        if(_forcedWeatherCitys != null)
        {
            foreach (string s in _forcedWeatherCitys)
            {
                // Copied into a local so the lambda captures this iteration's key.
                string airportKey = s;
                AirportWO a = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);
                if (a != null)
                {
                    AMCore.Instance.weatherManager.airportSetWeatherCondition(a, _forcedWeatherCondition);
                }
            }
        }

        checkNextSubobjective();
    }

    /// <summary>
    /// Clears existing advices, then, only in the non-free-to-play or bankruptcy case, shows advice
    /// for the first unfinished subobjective.
    /// </summary>
    private void checkNextSubobjective()
    {
		AdvisorManager.Instance.deleteAllAdvises();

		if(!AMCore.Instance.objectiveManager.freeToPlay || AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active)
		{
            short sum = (short)_subObjectives.Count;

            for (int i = 0; i < sum; i++)
            {
                if (!_subObjectives[i].done)
                {
                    AMCore.Instance.hudManager.stopPointer("forceMe", true);
                    AMCore.Instance.hudManager.stopBlinking("advisorButton", false);

                    AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Subobjective started", year + " (" + i + "): " + title);

                    SubObjective t = _subObjectives[i];


                    // The description key is built like the checklist titles, e.g. year 1950 and
                    // the third subobjective give Objective1950Sub3Description. IDs 19190 and
                    // 19191 use their own prefixes.
                    string tempDescription = "Objective" + year + "Sub" + (i + 1) + "Description";
                    if (ID == 19190 )
                    {
                        tempDescription = "Objective1919_1Sub" + (i + 1) + "Description";
                    }
                    else if (ID == 19191)
                    {
                        tempDescription = "Objective1919_2Sub" + (i + 1) + "Description";
                    }

                    AdvisorManager.Instance.addAdvise(new AdvisorData(t.advisorID, DictionaryDeserializer.GetText("AdvisorDidYouKnow"), DictionaryDeserializer.GetText(tempDescription), false, false, t.advisorImage, TextAnchor.LowerLeft), i);
                    if (t.blinkID != null)
                    {
                        AMCore.Instance.hudManager.startBlinking(t.blinkID, true, 10f, 1f);
                    }
                    // Any previous arrow is disposed and taken off the stage before this
                    // subobjective's arrow is built and shown. With no arrow here, the old one is
                    // only removed.
                    if (t.helpArrow != null)
                    {
                        if (AMCore.Instance.hudManager.currentArrow != null)
                        {
                            AMCore.Instance.hudManager.currentArrow.Dispose();
                            AMCore.Instance.hudManager.stage.removeChild(AMCore.Instance.hudManager.currentArrow);
                        }
                        currentHelpArrow = t.helpArrow;
                        t.helpArrow.MakeArrow();
                        AMCore.Instance.hudManager.currentArrow = currentHelpArrow;
                        AMCore.Instance.hudManager.stage.addChild(t.helpArrow);
                    }
                    else
                    {
                        if (AMCore.Instance.hudManager.currentArrow != null)
                        {
                            AMCore.Instance.hudManager.currentArrow.Dispose();
                            AMCore.Instance.hudManager.stage.removeChild(AMCore.Instance.hudManager.currentArrow);
                        }
                    }

                    // A subobjective with advisor text makes its advisor button blink. With
                    // forceShow, it also opens that advisor right away if the advisor panel is
                    // closed.
                    if ( t.advisorText != null && t.advisorText != string.Empty)
                    {
                        AMCore.Instance.hudManager.startBlinking("advisorButton" + t.advisorID, true, 0f, 1f);

                        if (_subObjectives[i].forceShow && !AdvisorManager.Instance.advisorInterface().isOpen)
                        {
                            AdvisorManager.Instance.makeButtonpanel().handleAdvisorClick("advisorButton" + t.advisorID);
                        }
                    }

                    // Stops at the first unfinished subobjective, so only one advice is shown.
                    break;
                }
            }

		}
		else
		{
		}
    }

    /// <summary>
    /// Setting active to false does not run activateObjective. The locks are lifted, and each
    /// forced city's weather is set again, to good if _forceGoodWeatherAfter is set.
    /// </summary>
    public void deactivate()
    {
        AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Objective completed", year + ": " + title);

        active = false;

        TechtreeManager.Instance.removeLock();

		if(_forcedWeatherCitys != null)
		{
			foreach(string s in _forcedWeatherCitys)
			{
                string airportKey = s;
				AirportWO a = AMCore.Instance.worldData.airports.Find(item => item.Key == airportKey);
				if(_forceGoodWeatherAfter == true)
				{
					// The stored condition itself is overwritten, so later uses of
					// _forcedWeatherCondition also see good.
					_forcedWeatherCondition = WeatherCondition.good;
				}
				if(a != null)
				{
					AMCore.Instance.weatherManager.airportSetWeatherCondition(a, _forcedWeatherCondition, true);
				}
			}
		}
    }

	public void forceCompleteSubobjectives()
	{
		for (int i = 0; i < _subObjectives.Count; i++)
		{
			_subObjectives[i].done = true;
		}

		forceCompleted = true;
	}

    /// <summary>
    /// Polled to refresh each subobjective's done fraction from ObjectiveInterpreter and to mark
    /// newly finished ones. Each subobjective that newly finishes or is reverted moves the advice
    /// on.
    /// </summary>
    public bool checkSubObjectives()
    {
        short sum = (short)_subObjectives.Count;

        for (int i = 0; i < sum; i++)
        {
            bool toCheck = false;
            float toPercentage = 0;

            // Once a fraction has reached 1, the interpreter is not asked again, so the fraction
            // stays at 1.
            if (_subObjectives[i].donePercentage < 1)
            {
                toPercentage = ObjectiveInterpreter.objectiveAchieved(_subObjectives[i].objective, _subObjectives[i].objectiveParams);
            }
            else
            {
                toPercentage = 1;
            }

            if (toPercentage >= 1)
            {
                toPercentage = 1;
                toCheck = true;
            }

            _subObjectives[i].donePercentage = toPercentage;

            if (toCheck && !_subObjectives[i].done)
            {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Subobjective completed", year + " (" + i + "): " + title);

                _subObjectives[i].done = true;
                numObjectivesCompleted++;

                checkNextSubobjective();
            }
            else 
            {
				// Only credits-earned subobjectives can be undone. If one is marked done but its
				// fresh fraction is below 1, it is cleared again, unless the objective was
				// force-completed.
				if(!forceCompleted && (int)_subObjectives[i].objective == (int)PlayerObjectiveType.hasCreditsEarned)
				{
					if(!toCheck)
					{
						if(_subObjectives[i].done)
						{
							_subObjectives[i].done = false;
							numObjectivesCompleted--;

							checkNextSubobjective();
						}
					}
				}
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the done layout in the HUD and flags the decoration for unlocking in the tech tree.
    /// </summary>
    public void setObjectiveDone()
    {
        AMCore.Instance.hudManager.setObjectiveDone();

        if (techtreeDecorationData != null)
        {
            techtreeDecorationData.mark_for_unlock = true;
        }
    }

    // year
    public int year
    {
        get { return _year; }
        set { _year = value; }
    }

    // title
    public string title
    {
        // Returns the end title only once done and only if it is non-empty; otherwise the start
        // title.
        get 
        {
            if (_done && _objective_end_title != string.Empty && _objective_end_title != null)
            {
                return _objective_end_title; 
            }
            else
            {
                return _objective_start_title; 
            }  
        }
    }

    // description
    public string description
    {
        get 
        {
            String result = _objective_start_description;

            if (_done && _objective_end_description != string.Empty && _objective_end_description != null)
            {
                result = _objective_end_description;
            }
           

            return result;
        }
    }

    public Texture2D picture
    {
        get 
        {
			// Unlike title and description, the end image is used whenever done, even if it is
			// null.
			if (_done)
			{
				return _objective_end_img; 
			}
			else
			{
				return _objective_start_img; 
			}
        }
    }

    public string tip_title
    {
        get { return _objective_tip_title; }
    }

    public string tip_description
    {
        get { return _objective_tip_description; }
    }

    public Texture2D tip_picture
    {
        get { return _objective_tip_img; }
    }

    public int ID
    {
        get { return _objective_ID; }
    }

    public bool active
    {
        get { return _active; }
        // Only a true value runs activateObjective, and each true assignment runs it again.
        set 
        {
            _active = value;

            if (_active)
            {
                activateObjective();
            }
        }
    }

    public bool hidden
    {
        get { return _hidden; }
    }

    public bool unlockedInTimeline
    {
        get { return _unlockedInTimeline; }
        set { _unlockedInTimeline = value; }
    }

    public bool hiddenSuccess
    {
        get { return _hiddenSuccess; }
    }   

    public bool done
    {
        get { return _done; }
        // setObjectiveDone runs only on a false-to-true change, and before _done is updated, so
        // anything it reads still sees the old value.
        set 
        {
            if (value == true && _done == false)
            {
                setObjectiveDone();
            }
            _done = value;
        }
    }

    /// <summary>
    /// Each subobjective weighs 100 / count. For example, fractions 1, 0.5 and 0 over three
    /// subobjectives give 33.3 + 16.7 + 0 = 50. With no subobjectives the loop does not run and the
    /// result is 0.
    /// </summary>
    public int percentageDone
    {
        get 
        {
            int sum = _subObjectives.Count;
            float eachPercentage = 100f / (float)sum;

            float result = 0;

            for (int i = 0; i < sum; i++)
            {
                result += _subObjectives[i].donePercentage * eachPercentage;
            }
            return Mathf.FloorToInt(result);
        }
    }    

    /// <summary>
    /// Always false in free-to-play without an active bankruptcy. Otherwise it is true when every
    /// subobjective is done, or when any done subobjective is single. Reading it has side effects:
    /// it raises OnObjectiveDone for each done subobjective's unlocks and refreshes the checkboxes
    /// and progress bar. For example, 3 subobjectives with 2 done and none single give false.
    /// </summary>
    public bool completed
    {
        get 
        {
            if (AMCore.Instance.objectiveManager.freeToPlay  && !AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active)	// free to play while solving all objectives ordered by ID
            {
                return false;
            }
            bool outcome = false;

            int sum = _subObjectives.Count;
            short achievedAmount = 0;

            for (int i = 0; i < sum; i ++)
            {                
                if (_subObjectives[i].done)
                {
                    achievedAmount++;

                    if (_subObjectives[i].unlocksObjective != null)
                    {
                        for (short j = 0; j < _subObjectives[i].unlocksObjective.Length; j++)
                        {
                            if (OnObjectiveDone != null)
                                OnObjectiveDone("done", _subObjectives[i].unlocksObjective[j]);
                        }
                    }

                    if (_subObjectives[i].single)
                    {
                        outcome = true;
                    }
                }
            }

            // sum > 0 keeps an objective with no subobjectives from counting as complete.
            if (achievedAmount >= sum && sum > 0)
            {
                outcome = true;
            }

            AMCore.Instance.hudManager.checklist.updateCheckboxes();
            AMCore.Instance.hudManager.topbar.objectiveBar.setPercentage(percentageDone);
            
            return outcome;
        }
    }
    
    /// <summary>
    /// Writes _done directly, bypassing the setter. forceCompleted, the completed counter and the
    /// activation stamp are left as they are.
    /// </summary>
    public void resetObjective()
    {
        foreach (SubObjective s in _subObjectives)
        {
            s.done = false;
            s.donePercentage = 0;
        }
        _done = false;
    }

    public List<SubObjective> subobjectives
    {
        get 
        {
            // A null list yields a fresh empty list on each call, so changes to it are not kept.
            if (_subObjectives != null)
            {
                return _subObjectives;
            }
            return new List<SubObjective>();
        }
    }
    
    public RewardData rewardData
    {
        get { return _rewardData; }
    }

    public int priceForThisObjective
    {
        get { return _objectivePrice; }
    }

    public int[] unlocksObjective
    {
        get { return _unlocksObjective; }
        set { _unlocksObjective = value; }
    }
}
