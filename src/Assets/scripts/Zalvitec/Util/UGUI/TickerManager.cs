using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// this class makes random ticks when needed
/// </summary>
public class RandomTickMaker
{
	public RandomTickMaker ()
	{}

	public Tick getRandomTick()
	{
		int randomNr = UnityEngine.Random.Range(0, 5);
		
		switch (randomNr) 
		{
		case 0:
			return new Tick("Did you know that the next era will unlock when you do all the objectives.",Color.white, 0, Tick.PRIORITY_LOW);
		case 1:
			return new Tick("The longer the flights are, the more money you earn after each flight.",Color.white, 0, Tick.PRIORITY_LOW);
		case 2:
			return new Tick("Certain buildings need other buildings before they can be build.",Color.white, 0, Tick.PRIORITY_LOW);
		case 3:
			return new Tick("Make sure you watch this bar carefully because messages and warnings will show here.",Color.white, 0, Tick.PRIORITY_LOW);
		case 4:
			return new Tick("The advisors will give you new objectives when you completed the old ones.",Color.white, 0, Tick.PRIORITY_LOW);
		case 5:
			return new Tick("These messages can go faster or be paused by pressed the button next to this bar.",Color.white, 0, Tick.PRIORITY_LOW);
		default:
			return new Tick("Dont forget to build new buildings at the airports.",Color.white, 0, Tick.PRIORITY_LOW);
		}
	}


}

/// <summary>
/// Tick is a message in the ticker bar
/// </summary>
public class Tick
{
	/// <summary>
	/// Higher values are shown first by TickerManager.newTick.
	/// </summary>
	public const int PRIORITY_HIGH = 2;
	public const int PRIORITY_MEDIUM = 1;
	public const int PRIORITY_LOW = 0;

	public delegate void clickDelegate();
	
	private string _text 			= null;		// Displayed text
	private Color _color = Color.clear;		// Text color
	private int _priority 		= 0;		// Priority of the tick. low priority unused. might be of any good withconcurrent ticks.
	private float _creationTime 	= 0;		// When this tick was created
	private clickDelegate _clickHandler = null;	// Delegate in case we want to make it a button.
	private int _maxRotations 	= 0; 		// If this tick gets cycled through more than maxrotations times. Dont cycle it.
	private int _rotations = 0; 
	
	private int _id = 0; 		// Used by TickerManager
	private float _width = 0;	// --||--
	private Element2D _canvas = null;	// --||--
	
	public Tick (string tickerText, Color textColor, int maxRotations = 0, int priority = PRIORITY_LOW, clickDelegate clickhandler = null)
	{
		this._text = (string)tickerText;
		this._color = textColor;
		this._priority = priority;
		this._clickHandler = clickhandler;

		// Creation time orders ticks of equal priority, with the earlier one shown first.
		this._creationTime = Time.time;
		this._maxRotations = maxRotations;
		this._rotations = 0;
	}

	public string text { get {return _text;} }
	public Color color { get {return _color;} }
	public int priority { get {return _priority;} }
	public float creationTime { get{return _creationTime;} }
	public int maxrotations { get{return _maxRotations;} }
	public int currentRotation { get{return _rotations;} set{_rotations = value;} }
	public int id { get{return _id;} set{_id = value;} }
	public float width { get {return _width;} set{_width = value;} }
	public Element2D canvas { get {return _canvas;} set {_canvas = value;} }
	
	public void executeClick()
	{
		if(_clickHandler != null) 
			_clickHandler.Invoke();
	}
	
	public void cleanup()
	{
		_text = null;
		_color = Color.clear;
		_priority = 0;
		_creationTime = 0;
		_clickHandler = null;
	}
}

/// <summary>
/// Ticker manager is a singleton that interatcts with ticker bar.
/// Ticker bar is a scrolling line of text to display ingame news and advice
/// </summary>
public class TickerManager
{
	/// <summary>
	/// Listeners receive the text, display time in seconds and colour.
	/// </summary>
	public delegate void instantMessageCalled ( string text, int secondsInscreen, Color color );
	public event instantMessageCalled Changed;
	
	
	List<Tick> _queuedTicks;
	Tick _currentTick;
	int _tickId;
	static TickerManager _instance;
	
	RandomTickMaker randomTickMaker;
	
	public TickerManager ()
	{
		_queuedTicks = new List<Tick>();
		_tickId = 0;
		
		randomTickMaker = new RandomTickMaker();
	}
	
	/// <summary>
	/// it would be semantically wrong to access the constructor after all...
	/// </summary>
	public static TickerManager Instance 
	{
		// Created lazily on first access.
		get 
		{
			if(_instance == null)
			{
				_instance = new TickerManager();
			}
			return _instance;
		}
	}

	public void addNewTick( Tick newTick )
	{
		// Ids rise with each added tick and break ties between ticks with equal priority and
		// creation time.
		newTick.id = _tickId;
		_tickId++;
		
		_queuedTicks.Add( newTick );
	}
	
	/// <summary>
	/// Goes trough queud ticks to see which should be next
	/// </summary>
	/// <returns>The next ticker in queue.</returns>
	public Tick newTick()
	{
		 // With nothing queued, a random low-priority hint is returned and is not added to the
		 // queue. A single queued tick is taken without sorting.
		 if( _queuedTicks.Count == 0 )
		{
			var tempTick = randomTickMaker.getRandomTick();
			tempTick.id = _tickId;
			_tickId++;
			return tempTick;
		}
		else if( _queuedTicks.Count == 1 )
		{			
		}
		else
		{
		// Ascending order puts the next tick to show at the end: highest priority, then earliest
		// creation time, then lowest id. Taking it from the end avoids shifting the list.
		_queuedTicks.Sort(
			(Tick a, Tick b) => {
				var priorityComp = a.priority - b.priority;
				if( priorityComp > 0 ) return 1;
				else if ( priorityComp == 0 )
				{
					var timecomp = a.creationTime - b.creationTime; // Earliest tick first by default
						
						if( timecomp == 0 ) return b.id.CompareTo( a.id );
						else if( 0 > timecomp ) return 1;
						else return -1;
				}
				else return -1;
			} );
		}
		
		var res = _queuedTicks[_queuedTicks.Count-1];
		_queuedTicks.RemoveAt( _queuedTicks.Count-1 );
		
		return res;
	}
	
	/// <summary>
	/// Call instant message to main canvas to display a message, color white.
	/// </summary>
	public void addMessage( string text, int secondsInScreen = 5 )
	{
		instantMessage( text, secondsInScreen, Color.white );
	}
	
	/// <summary>
	/// Call instant message to main canvas to display a warning, color yellow.
	/// </summary>
	public void addWarning( string text, int secondsInScreen = 5 )
	{
		instantMessage( text, secondsInScreen, Color.yellow );
	}
	
	/// <summary>
	/// Call instant messahe to main canvas to diclay an error, color red.
	/// </summary>
	public void addError( string text, int secondsInScreen = 5 )
	{
        // The error sound plays even when no listener is subscribed to Changed.
        AMCore.Instance.audio3dManager.Play2D("DenyOrErrorSound");
		instantMessage( text, secondsInScreen, Color.red );
	}
	
	/// <summary>
	/// Turns the call info delegate message to display message in the tickerbar than plays the information
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="secondsInscreen">Seconds in seconds screen.</param>
	/// <param name="color">Color.</param>
	private void instantMessage ( string text, int secondsInscreen, Color color )
	{
		// With no subscriber the message is dropped.
		if( Changed != null )
			Changed( text, secondsInscreen, color );
	}
}
