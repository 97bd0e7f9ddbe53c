// Stand-in for the FingerGestures plug-in: the recognizers (tap, drag, pinch, twist, long press), MonoBehaviours that read the fingers each frame and raise OnGesture, written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

// base of the recognizers: each frame reads the fingers and raises OnGesture for what it recognizes
public abstract class GestureRecognizer<T> : MonoBehaviour where T : Gesture
{
	public delegate void GestureEventHandler(T gesture);

	public event GestureEventHandler OnGesture;

	// how far (pixels) a finger may move before it counts as moving
	public float MoveTolerance = 10f;

	internal readonly FingerGestures.Tracker input = new FingerGestures.Tracker();

	protected virtual void Update()
	{
		input.Update();
		Recognize();
	}

	protected virtual void OnDisable()
	{
		Abandon();
		input.Clear();
	}

	// looks at this frame's fingers
	internal abstract void Recognize();

	// gives up what is going on (a continuous gesture in progress ends)
	internal abstract void Abandon();

	protected void Raise(T gesture)
	{
		GestureEventHandler handler = OnGesture;
		if (handler != null) handler(gesture);
	}

	internal static bool Contains(List<FingerGestures.Finger> list, FingerGestures.Finger finger)
	{
		return finger != null && list.Contains(finger);
	}
}

// a finger put down and lifted again near where it came down, with no other finger on the screen meanwhile
public class TapRecognizer : GestureRecognizer<TapGesture>
{
	// seconds the finger may stay down (0: no limit)
	public float MaxDuration = 0f;

	FingerGestures.Finger candidate;
	bool failed;

	internal override void Recognize()
	{
		if (candidate == null)
		{
			foreach (FingerGestures.Finger f in input.All)
			{
				candidate = f;
				failed = false;
				break;
			}
			if (candidate == null) return;
		}

		if (input.Down.Count + input.Released.Count > 1) failed = true;
		if (Vector2.Distance(candidate.Position, candidate.StartPosition) > MoveTolerance) failed = true;
		if (MaxDuration > 0f && Time.time - candidate.StartTime > MaxDuration) failed = true;

		if (input.Down.Count == 0)
		{
			FingerGestures.Finger finger = candidate;
			bool tapped = !failed && Contains(input.Released, finger);
			candidate = null;
			if (tapped)
			{
				TapGesture gesture = new TapGesture();
				gesture.StartPosition = finger.StartPosition;
				gesture.Position = finger.Position;
				gesture.SetFingers(new[] { finger });
				Raise(gesture);
			}
		}
	}

	internal override void Abandon()
	{
		candidate = null;
	}
}

// one finger held down, not moving, for Duration seconds
public class LongPressRecognizer : GestureRecognizer<LongPressGesture>
{
	public float Duration = 1f;

	FingerGestures.Finger candidate;
	bool done;

	internal override void Recognize()
	{
		if (candidate == null)
		{
			foreach (FingerGestures.Finger f in input.All)
			{
				candidate = f;
				done = false;
				break;
			}
			if (candidate == null) return;
		}

		if (input.Down.Count + input.Released.Count > 1) done = true;
		if (Vector2.Distance(candidate.Position, candidate.StartPosition) > MoveTolerance) done = true;

		if (!done && Contains(input.Down, candidate) && Time.time - candidate.StartTime >= Duration)
		{
			done = true;
			LongPressGesture gesture = new LongPressGesture();
			gesture.StartPosition = candidate.StartPosition;
			gesture.Position = candidate.Position;
			gesture.SetFingers(new[] { candidate });
			Raise(gesture);
		}

		if (input.Down.Count == 0) candidate = null;
	}

	internal override void Abandon()
	{
		candidate = null;
	}
}

// one finger (RequiredFingerCount) moved more than MoveTolerance: Started where it began to move, Updated for each move (DeltaMove), Ended when lifted
public class DragRecognizer : GestureRecognizer<DragGesture>
{
	public int RequiredFingerCount = 1;

	readonly List<FingerGestures.Finger> group = new List<FingerGestures.Finger>();
	Vector2 anchor;
	Vector2 last;
	DragGesture gesture;

	internal override void Recognize()
	{
		// the fingers of the drag: the same ones as long as they stay RequiredFingerCount
		bool sameGroup = group.Count == RequiredFingerCount;
		foreach (FingerGestures.Finger f in group) if (!Contains(input.Down, f) && !Contains(input.Released, f)) sameGroup = false;
		if (sameGroup && input.Down.Count > RequiredFingerCount) sameGroup = false;

		if (!sameGroup)
		{
			End();
			group.Clear();
			if (input.Down.Count != RequiredFingerCount) return;
			group.AddRange(input.Down);
			anchor = Center(group);
			last = anchor;
			return;
		}

		Vector2 position = Center(group);
		bool lifted = false;
		foreach (FingerGestures.Finger f in group) if (!f.IsDown) lifted = true;

		if (gesture == null && Vector2.Distance(position, anchor) > MoveTolerance)
		{
			gesture = new DragGesture();
			gesture.StartPosition = anchor;
			gesture.Position = anchor;
			gesture.DeltaMove = Vector2.zero;
			gesture.SetFingers(group);
			gesture.Phase = ContinuousGesturePhase.Started;
			Raise(gesture);
		}

		if (gesture != null && position != last)
		{
			gesture.Phase = ContinuousGesturePhase.Updated;
			gesture.DeltaMove = position - last;
			gesture.Position = position;
			Raise(gesture);
		}
		last = position;

		if (lifted)
		{
			End();
			group.Clear();
		}
	}

	void End()
	{
		if (gesture == null) return;
		DragGesture ended = gesture;
		gesture = null;
		ended.Phase = ContinuousGesturePhase.Ended;
		ended.DeltaMove = Vector2.zero;
		Raise(ended);
	}

	internal override void Abandon()
	{
		End();
		group.Clear();
	}

	static Vector2 Center(List<FingerGestures.Finger> fingers)
	{
		Vector2 sum = Vector2.zero;
		foreach (FingerGestures.Finger f in fingers) sum += f.Position;
		return fingers.Count > 0 ? sum / fingers.Count : sum;
	}
}

// the two fingers of a pinch or twist: the same pair from the frame both are down until one is lifted
public abstract class TwoFingerRecognizer<T> : GestureRecognizer<T> where T : ContinuousGesture
{
	FingerGestures.Finger first;
	FingerGestures.Finger second;
	T gesture;

	internal override void Recognize()
	{
		bool samePair = first != null
			&& (Contains(input.Down, first) || Contains(input.Released, first))
			&& (Contains(input.Down, second) || Contains(input.Released, second))
			&& input.Down.Count <= 2;

		if (!samePair)
		{
			End();
			first = null;
			second = null;
			if (input.Down.Count != 2) return;
			first = input.Down[0];
			second = input.Down[1];
			Begin(first.Position, second.Position);
			return;
		}

		bool lifted = !first.IsDown || !second.IsDown;
		Vector2 center = (first.Position + second.Position) * 0.5f;

		if (gesture == null && Moved(first.Position, second.Position))
		{
			gesture = Create();
			gesture.StartPosition = center;
			gesture.Position = center;
			gesture.SetFingers(new[] { first, second });
			gesture.Phase = ContinuousGesturePhase.Started;
			Raise(gesture);
		}

		if (gesture != null && Step(gesture, first.Position, second.Position))
		{
			gesture.Phase = ContinuousGesturePhase.Updated;
			gesture.Position = center;
			Raise(gesture);
		}

		if (lifted)
		{
			End();
			first = null;
			second = null;
		}
	}

	void End()
	{
		if (gesture == null) return;
		T ended = gesture;
		gesture = null;
		ended.Phase = ContinuousGesturePhase.Ended;
		Finish(ended);
		Raise(ended);
	}

	internal override void Abandon()
	{
		End();
		first = null;
		second = null;
	}

	// the pair came down at these places
	internal abstract void Begin(Vector2 a, Vector2 b);
	// a new gesture record, its values at zero
	internal abstract T Create();
	// moved enough since Begin to start
	internal abstract bool Moved(Vector2 a, Vector2 b);
	// sets the change since the last step; false when nothing changed
	internal abstract bool Step(T gesture, Vector2 a, Vector2 b);
	// the values of the Ended event
	internal abstract void Finish(T gesture);
}

// two fingers moving apart or together: Delta is the change of the gap (pixels) since the last event
public class PinchRecognizer : TwoFingerRecognizer<PinchGesture>
{
	// how much the gap must change (pixels) before the pinch starts
	public float MinDistance = 5f;

	float startGap;
	float lastGap;

	internal override void Begin(Vector2 a, Vector2 b)
	{
		startGap = Vector2.Distance(a, b);
		lastGap = startGap;
	}

	internal override PinchGesture Create()
	{
		return new PinchGesture();
	}

	internal override bool Moved(Vector2 a, Vector2 b)
	{
		return Mathf.Abs(Vector2.Distance(a, b) - startGap) >= MinDistance;
	}

	internal override bool Step(PinchGesture gesture, Vector2 a, Vector2 b)
	{
		float gap = Vector2.Distance(a, b);
		gesture.Delta = gap - lastGap;
		lastGap = gap;
		return gesture.Delta != 0f;
	}

	internal override void Finish(PinchGesture gesture)
	{
		gesture.Delta = 0f;
	}
}

// two fingers turning around each other: DeltaRotation is the turn (degrees, counter-clockwise positive) since the last event
public class TwistRecognizer : TwoFingerRecognizer<TwistGesture>
{
	// how far the pair must turn (degrees) before the twist starts
	public float MinRotation = 1f;

	float startAngle;
	float lastAngle;

	internal override void Begin(Vector2 a, Vector2 b)
	{
		startAngle = Angle(a, b);
		lastAngle = startAngle;
	}

	internal override TwistGesture Create()
	{
		return new TwistGesture();
	}

	internal override bool Moved(Vector2 a, Vector2 b)
	{
		return Mathf.Abs(Mathf.DeltaAngle(startAngle, Angle(a, b))) >= MinRotation;
	}

	internal override bool Step(TwistGesture gesture, Vector2 a, Vector2 b)
	{
		float angle = Angle(a, b);
		gesture.DeltaRotation = Mathf.DeltaAngle(lastAngle, angle);
		gesture.TotalRotation += gesture.DeltaRotation;
		lastAngle = angle;
		return gesture.DeltaRotation != 0f;
	}

	internal override void Finish(TwistGesture gesture)
	{
		gesture.DeltaRotation = 0f;
	}

	static float Angle(Vector2 a, Vector2 b)
	{
		return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
	}
}
