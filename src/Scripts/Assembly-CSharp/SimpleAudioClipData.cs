/*
 * Per-clip state record: the key it was played with, its AudioSource, volume targets and fade
 * speed, looping, channel, and pitch defaulting to 1.
 */
using UnityEngine;

public class SimpleAudioClipData {

	public string key;
	public float birthTimeStamp;
	public AudioSource source;
	public float targetVolume;
	public float currentVolume;
	public float fadeSpeed;
	public bool loop;
	public bool ignoresMute;
	public int audioChannelIdx;
	public bool killOnZeroVolume;
	public bool isDisposed;
	public float pitch = 1f;
}
