/*
 * Draws a HUD bar with the current objective's year, title and completion percentage, and can swap
 * that view for a game-time countdown tied to a world event. UpdateObjectiveBar and
 * setObjectiveDone rebuild the texts through initTexts, which ends by calling setPercentage. Every
 * text is rendered to a texture and added either to container or to the percentage container
 * passed to the constructor. StartCountdown registers the bar as a game-time listener, and
 * UpdateObjectiveBar ignores calls until StopCountdown clears countdownEvent; UpdateGameTime
 * redraws the counter only when the time-left text changes.
 */
using UnityEngine;

public class ObjectiveBar : Element2D, IGameTimeListener
{
	public const string NO_ID = "no id or action";
	public const string SUMMON_CHECK = "summon checklist";
	public const string SUMMON_TIMELINE = "summon timeline";
	
    /// <summary>
    /// Created by drawStatics at (270, 4); holds either the year, separator and title, or the
    /// countdown counter.
    /// </summary>
    public Element2D container;

    Element2D textMainObjective;
    Element2D textYear;
    Element2D textPercentage;
    Objective _objective;
    bool objectiveDone = false;
    Element2D _percentageContainer;

    Element2D counter;
    private BaseWorldEvent countdownEvent;
    
    private string countdownPrefix;
    private float currentTime;
    /// <summary>
    /// Last time-left text drawn; comparing against it keeps the texture and the sound from being
    /// redone on every tick.
    /// </summary>
    private string lastTime;
    
    public ObjectiveBar (Element2D percentageContainer)
    {
        _percentageContainer = percentageContainer;
        InitElement2D (Vector2.zero);

        drawStatics ();
    }

    public void UpdateObjectiveBar (Objective objective)
    {
        // The new objective is not stored here, so StopCountdown later restores the objective held
        // before the countdown began.
        if (countdownEvent != null)
            return;
		
        _objective = objective;
        if (_objective != null) {
			string year = "Objective" + _objective.year.ToString();
			// Two IDs get their own keys instead of the year-based one; any other objective with
			// year 2000 would look up "Objective2000Title".
			if (_objective.ID == 19190) {
				year = "Objective1919_1";
			} else if (_objective.ID == 19191) {
				year = "Objective1919_2";
			}
			string title = year + "Title";
			// Objective 19460 switches to an "...TitleEnd" key once it is done.
			if (_objective.ID == 19460 && _objective.done) {
				title = title + "End";
			}
			
            initTexts (DictionaryDeserializer.GetText(title), _objective.year, _objective.percentageDone);
        }
		objectiveDone = false;
    }

    void initTexts (string text, int year, float percentageDone)
    {
        // Both containers are emptied first, so each call fully replaces the previous texts.
        _percentageContainer.removeAllChildren(false);
        container.removeAllChildren(false);

        if (textYear != null)
            textYear.Dispose(false);
        
        textYear = makeText (year.ToString (), LCFontSize._24, LCFont.Verdana, "#FFFFFF", 40, 5, 60, 40);
        textYear.nameID = "openCloseChecklist";
        
        Element2D seperator = new Element2D();
        seperator.InitElement2D(new Vector2 (95, 13), AMCore.Instance.libraries.interfaceGUI.seperator_dot);
		
		// In free-to-play with no active bankruptcy, any year before 2014 shows the PayDividends
		// text; this includes the -1 year passed by setObjectiveDone when there is no objective.
		if(AMCore.Instance.objectiveManager.freeToPlay && !AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active && year < 2014) {
			text = DictionaryDeserializer.GetText("PayDividends");
		}
		
        textMainObjective = makeText (text, LCFontSize._24, LCFont.Noa, "#FFFFFF", 110, 4, 500, 40);
        textMainObjective.nameID = "openCloseChecklist";

        container.addChild (textYear);
        container.addChild (seperator);
        container.addChild (textMainObjective);

        // The cast truncates, so 57.9 shows as "57%".
        setPercentage ((int)percentageDone);
    }

    public void setPercentage (int percentage)
    {
        // The previous percentage texture is disposed and detached before a new one is made.
        if (textPercentage != null) {
            textPercentage.Dispose(false);
            _percentageContainer.removeChild (textPercentage, false);
        }

        textPercentage = makeText (percentage + "%", LCFontSize._24, LCFont.Verdana, "#e37222", 20, 10, 80, 40, true);		
        textPercentage.nameID = "openCloseChecklist";
		
        _percentageContainer.addChild (textPercentage);
		
		// The text is still added but hidden in free-to-play without bankruptcy, when there is no
		// objective, or when the objective unlocks nothing.
		if(
			(  AMCore.Instance.objectiveManager.freeToPlay
			&& !AMCore.Instance.objectiveManager.objectiveContent.bankruptcy.active)
			|| _objective == null 
			|| _objective.unlocksObjective == null
			|| _objective.unlocksObjective.Length == 0) {
			textPercentage.visible = false;
		}
    }

    /// <summary>
    /// Renders the string into a texture in the given font and hex color and places it at (x, y).
    /// </summary>
    private Element2D makeText (string text, LCFontSize size, LCFont font, string colorString, float x, float y, int w, int h, bool special = false)
    {
        Texture2D txt = GRPCore.Instance.textureUtility.TextToTexture2D(text, ColorHelper.HexToColor (colorString), size, font, -1, true, true);
        Element2D sprText = new Element2D();
        sprText.InitElement2D(new Vector2 (x, y), txt);		
        return sprText;
    }

    private void drawStatics ()
    {
        container = new Element2D();
        container.InitElement2D(new Vector2 (270, 4));
        addChild (container);
    }

    public void handleClick (string clicked)
    {
		
    }

    public void setObjectiveDone ()
    {
        if (_objective != null) {
            initTexts (DictionaryDeserializer.GetText("ObjctiveComplete"), _objective.year, _objective.percentageDone);
        } else {
            initTexts (DictionaryDeserializer.GetText("ObjctiveComplete"), -1, -1);
        }

        objectiveDone = true;
    }

    public Objective objective {
        get { return _objective; }
    }

    public void SetCountdownText(string text, Color color)
    {
        InitCounter();
        CreateCounterText(text, color);
    }

    public void StartCountdown(string prefix, BaseWorldEvent countdownEvent)
    {
        // A null event leaves the bar and the HUD untouched.
        if (countdownEvent == null)
            return;
        
        this.countdownPrefix = prefix;
        this.countdownEvent = countdownEvent;
        this.currentTime = 0;
        
        // Checklist and expand button stay hidden until StopCountdown is called with
        // restoreObjectives set.
        AMCore.Instance.hudManager.checklist.visible = false;
        AMCore.Instance.hudManager.topbar._butExpand.visible = false;
        InitCounter();
        GameTime.AddListener(GameTimePriority.last, this);
    }

    private void InitCounter()
    {
        // Only the first call clears the container, so repeated SetCountdownText calls reuse one
        // counter element.
        if (counter == null)
        {
            container.removeAllChildren(false);
            this.counter = new Element2D();
            container.addChild(this.counter);
        }
    }

    public void StopCountdown(bool restoreObjectives)
    {
        if(counter != null)
            counter.Dispose(false);
        
        counter = null;
        this.countdownPrefix = string.Empty;
        this.countdownEvent = null;
        container.removeAllChildren(false);
        
        GameTime.RemoveListener(GameTimePriority.worldEventStates, this);
        // With restore, the bar is rebuilt from the stored objective and the HUD controls
        // reappear; otherwise they stay hidden and the bar is left empty.
        if (restoreObjectives)
        {
            UpdateObjectiveBar (_objective);
            AMCore.Instance.hudManager.checklist.visible = true;
            AMCore.Instance.hudManager.topbar._butExpand.visible = true;
        }
        else
        {
            AMCore.Instance.hudManager.checklist.visible = false;
            AMCore.Instance.hudManager.topbar._butExpand.visible = false;
        }
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        // Ticks that arrive after StopCountdown, or before a counter exists, do nothing.
        if (countdownEvent == null || counter == null)
            return;
        
        this.currentTime += deltaGameTime;
        string text = countdownEvent.GetTimeLeftText();

        if (text != lastTime)
        {
            lastTime = text;
            // The remaining state time is scaled by GameTime.TimeScaleNormal; with a value of 1, a
            // duration of 100 at progression 0.95 leaves 5, which is not over 10, so the text
            // turns red and the alarm plays.
            if (countdownEvent.stateDuration*(1-countdownEvent.stateProgression)/GameTime.TimeScaleNormal > 10)
            {
                CreateCounterText(countdownPrefix + text, Color.white);
                GRPCore.Instance.simpleAudioManager.Play(4, "ClockTicking", 1f, false, 0f, 1f, false);
            }else
            {
                CreateCounterText(countdownPrefix + text, Color.red);
                GRPCore.Instance.simpleAudioManager.Play(4, "TimeAlarm", 1f, false, 0f, 1f, false);
            }
        }
    }

    /// <summary>
    /// Create a new texture and replace the counter
    /// </summary>
    private void CreateCounterText(string text, Color color)
    {
        int sizeX = 0;
        int sizeY = 0;
        Texture2D txt = GRPCore.Instance.textureUtility.TextToTexture2D(text, out sizeX, out sizeY, color, LCFontSize._22, LCFont.Noa, -1, true, true);
        // Reinitializes the existing counter element with the new texture, so InitCounter must
        // have created it first.
        counter.InitElement2D(new Vector2(50, 5), txt);
    }
}
