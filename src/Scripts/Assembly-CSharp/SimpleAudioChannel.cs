/*
 * Holds a channel index with a current and a target volume, both starting at the constructor's
 * value.
 */
using UnityEngine;

public class SimpleAudioChannel {

	public int idx;
	public float targetVolume;
	public float currentVolume;
	public float fadeSpeed;


	public SimpleAudioChannel(int idx, float volume) {

		this.idx = idx;
		this.currentVolume = volume;
		this.targetVolume = volume;
	}
}
