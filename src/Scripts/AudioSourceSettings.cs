using UnityEngine;

/// <summary>
/// Per AudioSource settings of the audio managers: the volume it was asked to play at, the volume it fades to,
/// and for 3D sources the distance and curve of its volume fall off.
/// </summary>
public class AudioSourceSettings
{
	//volume the source was started with (before master volume and distance fall off)
	public float volume = 1;

	//target volume of a fade
	public float toVolume = 1;

	//distance at which a 3D source is no longer heard
	public float range = 10000;

	//volume fall off over range (evaluated at distance/range), null for a linear fall off
	public AnimationCurve curve;
}
