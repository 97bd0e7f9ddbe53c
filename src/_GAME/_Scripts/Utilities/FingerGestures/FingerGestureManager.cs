/*
 * Keeps one persistent gesture hub that relays recognizer events to game code. On Awake the first
 * instance becomes the static instance, survives scene loads and subscribes to the recognizer
 * components on its own GameObject, while later copies destroy their GameObject. Each recognizer
 * callback is passed to the matching public delegate when one is assigned. Drags with more than
 * one finger are dropped, and long presses are only logged.
 */
using UnityEngine;

public class FingerGestureManager : MonoBehaviour
{
	private static FingerGestureManager _instance;
	
    public delegate void DragGestureEvent(DragGesture gesture);
    public delegate void PinchGestureEvent(PinchGesture gesture);
    public delegate void TwistGestureEvent(TwistGesture gesture);
    public delegate void TapGestureEvent(TapGesture gesture);
    public delegate void LongPressGestureEvent( LongPressGesture gesture);
	
	private GameObject myGameObject = null;
	private DragRecognizer dragRecognizer;
    private PinchRecognizer pinchRecognizer;
    private TwistRecognizer twistRecognizer;
	private TapRecognizer tapRecognizer;
    private LongPressRecognizer longPressRecognizer;

    public DragGestureEvent OnDrag;
    public PinchGestureEvent OnPinch;
    public TwistGestureEvent OnTwist;
    public TapGestureEvent OnTap;
    public LongPressGestureEvent OnLongPress;

    public static FingerGestureManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		// A second manager, such as one in a reloaded scene, removes its whole GameObject, so only
		// the first one ever subscribes to recognizers.
		if(_instance != null && _instance != this)
		{
		    Destroy(this.gameObject);
		}
		else
		{
		    _instance = this;
		    DontDestroyOnLoad(this.gameObject);
		    Init();
		}
	}


    void Init()
    {
        myGameObject = this.gameObject;

        // All five recognizers must be on this same GameObject, because each result is used below
        // without a null check.
        dragRecognizer = myGameObject.GetComponent<DragRecognizer>();
        pinchRecognizer = myGameObject.GetComponent<PinchRecognizer>();
        twistRecognizer = myGameObject.GetComponent<TwistRecognizer>();
        tapRecognizer = myGameObject.GetComponent<TapRecognizer>();
        longPressRecognizer = myGameObject.GetComponent<LongPressRecognizer>();

        dragRecognizer.OnGesture += dragOnGesture;
        pinchRecognizer.OnGesture += pinchOnGesture;
        twistRecognizer.OnGesture += twistOnGesture;
        tapRecognizer.OnGesture += tapOnGesture;
        longPressRecognizer.OnGesture += longOnGesture;
    }


    void dragOnGesture(DragGesture gesture)
    {
		// Multi-finger drags are swallowed so that OnDrag only sees single-finger drags; a
		// two-finger drag returns here.
		if(gesture.Fingers.Count > 1)
		{
			return;
		}
		
        // The delegate fields stay null until game code assigns a handler, so each relay checks
        // before invoking.
        if(OnDrag != null)
        {
            OnDrag(gesture);
        }
    }

    void pinchOnGesture(PinchGesture gesture)
    {
        if(OnPinch != null)
        {
            OnPinch(gesture);
        }
    }

    void twistOnGesture(TwistGesture gesture)
    {
        if (OnTwist != null)
        {
            OnTwist(gesture);
        }
    }

    void tapOnGesture(TapGesture gesture)
    {
        if (OnTap != null)
        {
            OnTap(gesture);
        }
    }


    void longOnGesture(LongPressGesture gesture)
    {
		// Long presses are only written to the log, and only when the log level is 3 or higher.
		if(DebugMaster.LOGS_LEVEL >= 3) Debug.Log("longOnGesture: " + gesture.ToString());
    }
}
