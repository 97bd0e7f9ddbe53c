// Stand-in for the iTween plug-in: Hash, ValueTo (a float tween that calls its onupdate/oncomplete methods on the target by SendMessage), Stop and EaseType, written from the game's callers.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

// one running tween, a component of the GameObject it animates; removed when done or stopped
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeInOutQuad,
		easeInOutCubic
	}

	float from;
	float to;
	float time = 1f;
	EaseType easeType = EaseType.linear;
	string onUpdate;
	string onComplete;
	float elapsed;
	bool stopped;

	// a Hashtable of name/value pairs: Hash("from", 0f, "to", 1f, ...)
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// tweens a float from "from" to "to" over "time" seconds with "easetype";
	// each frame the target's "onupdate" method gets the value, at the end its "oncomplete" method is called
	public static void ValueTo(GameObject target, Hashtable args)
	{
		if (target == null)
		{
			Debug.LogError("iTween Error: ValueTo needs a target GameObject.");
			return;
		}
		Hashtable a = Clean(args);
		if (!a.Contains("from") || !a.Contains("to") || !a.Contains("onupdate"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
			return;
		}

		iTween tween = target.AddComponent<iTween>();
		tween.from = ToFloat(a["from"]);
		tween.to = ToFloat(a["to"]);
		if (a.Contains("time")) tween.time = Mathf.Max(0f, ToFloat(a["time"]));
		if (a.Contains("easetype")) tween.easeType = ToEaseType(a["easetype"]);
		tween.onUpdate = a["onupdate"] as string;
		tween.onComplete = a["oncomplete"] as string;
	}

	// stops and removes every tween running on the target
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.stopped) continue;
			tween.stopped = true;
			Destroy(tween);
		}
	}

	void Update()
	{
		if (stopped) return;

		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float value = from + (to - from) * Ease(easeType, t);
		if (!string.IsNullOrEmpty(onUpdate))
		{
			gameObject.SendMessage(onUpdate, value, SendMessageOptions.DontRequireReceiver);
		}

		if (t >= 1f && !stopped)
		{
			stopped = true;
			Destroy(this);
			if (!string.IsNullOrEmpty(onComplete))
			{
				gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
			case EaseType.easeInOutCubic:
				{
					float u = -2f * t + 2f;
					return t < 0.5f ? 4f * t * t * t : 1f - u * u * u / 2f;
				}
			default:
				return t;
		}
	}

	// keys as iTween reads them: lower case
	static Hashtable Clean(Hashtable args)
	{
		Hashtable clean = new Hashtable();
		if (args == null) return clean;
		foreach (DictionaryEntry e in args)
		{
			if (e.Key == null) continue;
			clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		return clean;
	}

	static float ToFloat(object value)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	static EaseType ToEaseType(object value)
	{
		if (value is EaseType) return (EaseType)value;
		EaseType parsed;
		if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
		Debug.LogWarning("iTween: unknown ease type " + value + ", using linear.");
		return EaseType.linear;
	}
}
