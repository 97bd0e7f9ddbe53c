// Stand-in for the FingerGestures plug-in: the gesture records (tap, drag, pinch, twist, long press) handed to OnGesture, written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

// where a continuous gesture (drag, pinch, twist) is: it starts once, is updated while it moves, and ends
public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended
}

// what every gesture tells: where it is (screen pixels, origin bottom left like Input.mousePosition) and the fingers doing it
public abstract class Gesture
{
	readonly List<FingerGestures.Finger> fingers = new List<FingerGestures.Finger>();

	public Vector2 Position;
	public Vector2 StartPosition;

	public List<FingerGestures.Finger> Fingers
	{
		get { return fingers; }
	}

	internal void SetFingers(IEnumerable<FingerGestures.Finger> touching)
	{
		fingers.Clear();
		fingers.AddRange(touching);
	}

	public override string ToString()
	{
		return GetType().Name + " at " + Position + " (" + fingers.Count + " finger" + (fingers.Count == 1 ? "" : "s") + ")";
	}
}

public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase = ContinuousGesturePhase.None;

	public override string ToString()
	{
		return base.ToString() + " " + Phase;
	}
}

// a finger put down and lifted again without moving
public class TapGesture : Gesture
{
}

// a finger held still for a while
public class LongPressGesture : Gesture
{
}

// a finger moved across the screen; DeltaMove is the move since the last event
public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove;
}

// two fingers moved apart or together; Delta is the change of the gap between them (pixels) since the last event, positive when they move apart
public class PinchGesture : ContinuousGesture
{
	public float Delta;
}

// two fingers turned around each other; DeltaRotation is the turn since the last event, in degrees, positive counter-clockwise on screen
public class TwistGesture : ContinuousGesture
{
	public float DeltaRotation;
	public float TotalRotation;
}
