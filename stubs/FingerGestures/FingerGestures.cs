// Stand-in for the FingerGestures plug-in: the fingers on the screen, read each frame from the engine's Input (touches, else the left mouse button), written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

public static class FingerGestures
{
	// the mouse counts as one finger when no touch is on the screen
	const int MouseKey = -1;

	// one finger (a touch, or the mouse button) from the frame it comes down to the frame it is lifted
	public sealed class Finger
	{
		internal readonly int key;
		internal int lastSeenFrame;

		public int Index;
		public bool IsDown;
		public Vector2 Position;
		public Vector2 PreviousPosition;
		public Vector2 StartPosition;
		public float StartTime;

		internal Finger(int key, Vector2 position)
		{
			this.key = key;
			Index = key == MouseKey ? 0 : key;
			IsDown = true;
			Position = position;
			PreviousPosition = position;
			StartPosition = position;
			StartTime = Time.time;
		}

		public Vector2 DeltaPosition
		{
			get { return Position - PreviousPosition; }
		}

		internal void MoveTo(Vector2 position)
		{
			PreviousPosition = Position;
			Position = position;
		}

		public override string ToString()
		{
			return "Finger " + Index + " at " + Position;
		}
	}

	// what one recognizer knows of the fingers: those down this frame and those lifted this frame (at the place they were lifted)
	internal sealed class Tracker
	{
		readonly List<Finger> down = new List<Finger>();
		readonly List<Finger> released = new List<Finger>();
		int frame;

		internal List<Finger> Down { get { return down; } }
		internal List<Finger> Released { get { return released; } }

		// all fingers of this frame: down ones first, then the ones lifted this frame
		internal IEnumerable<Finger> All
		{
			get
			{
				foreach (Finger f in down) yield return f;
				foreach (Finger f in released) yield return f;
			}
		}

		internal void Clear()
		{
			down.Clear();
			released.Clear();
		}

		internal void Update()
		{
			frame++;
			released.Clear();

			int touchCount = Input.touchCount;
			if (touchCount > 0)
			{
				for (int i = 0; i < touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					bool lifted = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
					See(touch.fingerId, touch.position, lifted);
				}
			}
			else if (Input.GetMouseButton(0))
			{
				See(MouseKey, (Vector2)Input.mousePosition, false);
			}
			else
			{
				Finger mouse = Find(MouseKey);
				if (mouse != null) See(MouseKey, (Vector2)Input.mousePosition, true);
			}

			// fingers no longer reported are lifted where they were last seen
			for (int i = down.Count - 1; i >= 0; i--)
			{
				Finger f = down[i];
				if (f.lastSeenFrame == frame) continue;
				f.MoveTo(f.Position);
				Lift(f);
			}
		}

		Finger Find(int key)
		{
			for (int i = 0; i < down.Count; i++) if (down[i].key == key) return down[i];
			return null;
		}

		void See(int key, Vector2 position, bool lifted)
		{
			Finger f = Find(key);
			if (f == null)
			{
				// a finger that comes down and is lifted in the same frame still counts (a very short tap)
				f = new Finger(key, position);
				down.Add(f);
			}
			else
			{
				f.MoveTo(position);
			}
			f.lastSeenFrame = frame;
			if (lifted) Lift(f);
		}

		void Lift(Finger f)
		{
			f.IsDown = false;
			down.Remove(f);
			released.Add(f);
		}
	}
}
