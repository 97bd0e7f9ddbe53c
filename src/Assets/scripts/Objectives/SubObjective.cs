/*
 * Holds one step of an objective: the PlayerObjectiveType and parameters the player must satisfy,
 * plus the advisor, blink and help-arrow data shown with it. Constructor values are exposed
 * read-only, and only the done flag and the progress value are Savable and can change afterwards.
 * The objective manager sets done and treats the first step not yet done as the current one.
 */
using UnityEngine;

#region Savable/Visual classes
public class SubObjective
{
	private bool _single;
	private string _task;
	public PlayerObjectiveType _objective; 
	private object[] _params;
	private int _advisorID;
	private string _advisorText;
	private Texture2D _advisorImage;
	private string _blinkID;
	private int[] _unlocksObjective;
	[JalteVex.Garvavik.Savable]
	private bool _done = false;
	[JalteVex.Garvavik.Savable]
	private float _donePercentage = 0f;
	private HelpArrow _helpArrow;
	private bool _forceShow;

	public SubObjective (bool single, string task, PlayerObjectiveType objective, object[] parms = null, 
		int advisorID = 0, string advisorText = null, Texture2D advisorImage = null, string blinkID = null, HelpArrow helpArrow = null, bool forceShow = false)
	{
		_single = single;
		_task = task;
		_advisorID = advisorID;
		_advisorText = advisorText;
		_advisorImage = advisorImage;
		_blinkID = blinkID;
		_objective = objective;
		_params = parms;
		_unlocksObjective = unlocksObjective;
		_helpArrow = helpArrow;
		_forceShow = forceShow;
	}
	
	public bool forceShow {
		get {return _forceShow;}
	}
	public string task {
		get { return _task; }
	}
	public int advisorID {
		get { return _advisorID; }
	}
	public string advisorText {
		get { return _advisorText; }
	}
	public Texture2D advisorImage {
		get { return _advisorImage; }
	}
	public string blinkID {
		get { return _blinkID; }
	}
	public HelpArrow helpArrow {
		get { return _helpArrow; }
	}
	public PlayerObjectiveType objective {
		get { return _objective; }
	}
	public object[] objectiveParams {
		get { return _params; }
	}
	public int[] unlocksObjective {
		get { return _unlocksObjective; }
	}
	public bool done {
		get { return _done; }
		// Marking the step done also tells the HUD to stop blinking the element named by blinkID;
		// setting it to false, or having no blink ID, only stores the value.
		set {
			if (value && blinkID != null) 
				{
					// stop blinking
					AMCore.Instance.hudManager.stopBlinking(blinkID);
				}
			_done = value;
		}
	}
	public float donePercentage {
		get { return _donePercentage; }
		// Clamped only from above: 1.4 is stored as 1, while values below 0 are kept as given.
		set {
			_donePercentage = value;
			if (_donePercentage > 1) {
				_donePercentage = 1;
			}
		}
	}
	public bool single {
		get { return _single; }
	}
}
#endregion
