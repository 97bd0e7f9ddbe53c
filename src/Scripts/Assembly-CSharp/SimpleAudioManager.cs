/*
 * Runs one persistent audio manager that plays clips looked up by key and tracks each playing
 * clip. Each frame it recomputes every clip's AudioSource volume from four things: the clip's own
 * fading volume, its channel's fading volume, the master volume and the mute flag. Play either
 * restarts an existing entry with the same key or creates a child GameObject holding a new
 * AudioSource. Update advances channel fades first, then clip fades, and removes clips that have
 * finished, faded out or lost their source. Channels are created on first use, and Stop,
 * KillSoundChannel and StopAll either remove clips at once or mark them to go when their fade
 * reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleAudioManager : JITResourceLoader {

	public float MasterVolume = 1f;

	private bool isMuted;
	private Transform myTransform;
	private List<SimpleAudioClipData> activeAudioClips = new List<SimpleAudioClipData>();
	private Dictionary<int, SimpleAudioChannel> audioChannels = new Dictionary<int, SimpleAudioChannel>();

	protected override void Awake() {

		// The count includes this instance, so a second copy destroys its own GameObject and
		// returns before base.Awake; only the first instance stays across scene loads.
		if(FindObjectsOfType(this.GetType()).Length > 1) {
			
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);

		base.Awake();

		this.myTransform = this.transform;
	}
	private void Start() {

		// The stored sound setting picks the starting mute state; it only flips isMuted, and
		// Update applies it to volumes.
		if(Settings.GetBoolValue(Settings.SoundKey)) {

			ResumeAllSound();
		}else {
			
			MuteAllSound();
		}
	}

	public SimpleAudioClipData Play(int channelIDX, string key, float targetVolume = 1f, bool loop = false, float fadeSpeed = 0f, float pitch = 1f, bool ignoresMute = false) {

		//Check for duplicates.
		int dupIdx = this.activeAudioClips.FindIndex(item => item.key == key);

		// A repeated key reuses its entry: the source restarts from the beginning and
		// birthTimeStamp is reset, so the end-of-clip check counts from this call.
		if(dupIdx != -1) {

			SimpleAudioClipData dup = this.activeAudioClips[dupIdx];

			// With a fade the source starts silent and Update raises it; without one it starts at
			// targetVolume, or 0 when muted, until Update applies channel and master volume.
			dup.source.volume = (fadeSpeed <= 0f && !isMuted) ? targetVolume : 0f;
			dup.source.loop = loop;
			dup.source.pitch = pitch;
			dup.source.Stop();
			dup.source.Play();
			
			dup.birthTimeStamp = Time.realtimeSinceStartup;
			dup.targetVolume = targetVolume;
			dup.loop = loop;
			dup.fadeSpeed = fadeSpeed;
			dup.pitch = pitch;
			dup.audioChannelIdx = channelIDX;
			dup.ignoresMute = ignoresMute;
			
			return dup;
		}

		AudioClip resource = (AudioClip)this.GetAssetByKey(key, true);

		if(resource != null) {
			
			// Parenting under the manager keeps the source alive across scene loads along with it.
			GameObject go = new GameObject("audio: " + key);
			go.transform.parent = this.myTransform;
			
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = resource;
			source.volume = (fadeSpeed <= 0f && !isMuted) ? targetVolume : 0f;
			source.loop = loop;
			source.pitch = pitch;
			source.Play();

			SimpleAudioClipData clipData = new SimpleAudioClipData();
			clipData.key = key;
			clipData.birthTimeStamp = Time.realtimeSinceStartup;
			clipData.source = source;
			clipData.targetVolume = targetVolume;
			clipData.loop = loop;
			clipData.fadeSpeed = fadeSpeed;
			clipData.pitch = pitch;
			clipData.ignoresMute = ignoresMute;
			clipData.audioChannelIdx = channelIDX;

			this.activeAudioClips.Add(clipData);

			return clipData;

		}else {

			if(DebugMaster.LOGS_LEVEL >= DebugMaster.LogsLevel.Warnings) Debug.LogWarning("SimpleAudioManager.Play: Clip not found: " + key);
		}
		
		return null;
	}

	private void Update() {

		// Channels are stepped before clips so each clip's volume uses this frame's channel
		// volume.
		this.updateAudioChannels();
		this.updateAudioClips();
	}
	private void updateAudioChannels() {

		float deltaTime = Time.deltaTime;

		foreach(KeyValuePair<int, SimpleAudioChannel> dico in this.audioChannels) {

			SimpleAudioChannel p = dico.Value;

			// Fades move linearly and are clamped at the target: at fadeSpeed 0.5 and deltaTime
			// 0.1, volume moves 0.05 per frame and never overshoots.
			if(p.currentVolume != p.targetVolume) {
				
				if(p.fadeSpeed <= 0f) {
					
					p.currentVolume = p.targetVolume;
					
				}else {
					
					if(p.currentVolume < p.targetVolume) {
						p.currentVolume = Mathf.Min(p.targetVolume, p.currentVolume + deltaTime * p.fadeSpeed);
					}else {
						p.currentVolume = Mathf.Max(p.targetVolume, p.currentVolume - deltaTime * p.fadeSpeed);
					}
				}	
			}
		}
	}
	private void updateAudioClips() {
		
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		float deltaTime = Time.deltaTime;

		int count = this.activeAudioClips.Count;

		// The loop walks backwards because destroyClipData removes entries from the list being
		// walked.
		while(--count > -1) {

			SimpleAudioClipData clipData = this.activeAudioClips[count];

			// The source is null when its GameObject was destroyed elsewhere, so the entry is
			// dropped.
			if(clipData.source == null) {
				
				this.destroyClipData(clipData);
				
			}else if(!clipData.loop && clipData.source.clip.length / Mathf.Abs(clipData.pitch) < (realtimeSinceStartup - clipData.birthTimeStamp)) {
				
				// A non-looping clip ends when real time since its start exceeds length divided by
				// pitch: a 2 s clip at pitch 2 is removed after 1 s.
				this.destroyClipData(clipData);

			}else {

				if(clipData.currentVolume != clipData.targetVolume) {
					
					if(clipData.fadeSpeed <= 0f) {
						
						clipData.currentVolume = clipData.targetVolume;
						
					}else {
						
						if(clipData.currentVolume < clipData.targetVolume) {
							clipData.currentVolume = Mathf.Min(clipData.targetVolume, clipData.currentVolume + deltaTime * clipData.fadeSpeed);
						}else {
							clipData.currentVolume = Mathf.Max(clipData.targetVolume, clipData.currentVolume - deltaTime * clipData.fadeSpeed);
						}
					}					
				}

				// Only the fading Stop sets killOnZeroVolume, so the clip is removed once its fade
				// reaches zero.
				if(clipData.killOnZeroVolume && clipData.currentVolume <= 0) {
				
					this.destroyClipData(clipData);

				}else {

					float masterVol = (this.MasterVolume);

					if(this.isMuted && ! clipData.ignoresMute) {
						
						masterVol = 0f;
					}

					// Example: clip 0.8, channel 0.5, master 1 gives 0.4; when muted, the result
					// is 0 unless ignoresMute is set.
					clipData.source.volume = (clipData.currentVolume) * this.GetAudioChannelVolume(clipData.audioChannelIdx) * (masterVol);

					if(clipData.source.pitch != clipData.pitch) {

						clipData.source.pitch = clipData.pitch;
					}

					clipData.source.loop = clipData.loop;
				}
			}
		}
	}

	public void MuteAllSound() {

		this.isMuted = true;
	}
	public void ResumeAllSound() {

		this.isMuted = false;
	}

	public void SetTargetVolume(string key, float targetVolume, float fadeSpeed = -1) {

		SimpleAudioClipData clipData = this.GetActiveClipByKey(key);

		if(clipData != null) {

			clipData.targetVolume = targetVolume;
			clipData.fadeSpeed = fadeSpeed;
		}
	}
	/// <summary>
	/// A two-argument call resolves to this overload, which keeps the entry's existing fadeSpeed.
	/// </summary>
	public void SetTargetVolume(string key, float targetVolume) {

		SimpleAudioClipData clipData = this.GetActiveClipByKey(key);
		
		if(clipData != null) {
			
			clipData.targetVolume = targetVolume;
		}
	}

	public SimpleAudioClipData GetActiveClipByKey(string key) {

		// Returns the first entry with the key, or null when none matches.
		if(this.activeAudioClips.FindIndex(item => item.key == key) == -1) {

			return null;
		}

		return this.activeAudioClips.Find(item => item.key == key);
	}
	public void StopAll() {

		int count = activeAudioClips.Count;

		while(--count > -1) {

			this.destroyClipData(activeAudioClips[count]);
		}
	}
	public void Stop(string key) {

		this.Stop(this.GetActiveClipByKey(key));
	}
	public void Stop(SimpleAudioClipData clipData) {

		if(clipData == null) return;

		if(this.activeAudioClips.Contains(clipData)) {
			this.destroyClipData(clipData);
		}
	}
	public void Stop(string key, float fadeOutSpeed) {
		
		this.Stop(this.GetActiveClipByKey(key), fadeOutSpeed);
	}
	/// <summary>
	/// A fadeOutSpeed of zero or less makes the next Update jump to 0 and remove the clip.
	/// </summary>
	public void Stop(SimpleAudioClipData clipData, float fadeOutSpeed) {
		
		if(clipData == null) return;
		
		clipData.targetVolume = 0f;
		clipData.fadeSpeed = fadeOutSpeed;
		clipData.killOnZeroVolume = true;
	}

	public void SetPitch(string key, float pitch) {

		SimpleAudioClipData clipData = this.GetActiveClipByKey(key);
		
		if(clipData != null) {

			clipData.pitch = pitch;
		}
	}

	public void SetAudioChannelVolume(int idx, float targetVolume, float fadeSpeed = 0f) {

		if(!this.audioChannels.ContainsKey(idx)) {

			this.audioChannels.Add(idx, new SimpleAudioChannel(idx, targetVolume));
		}

		// With a fade only the target changes and Update moves currentVolume; otherwise the
		// channel jumps straight to the new volume.
		if(fadeSpeed > 0f) {

			this.audioChannels[idx].fadeSpeed = fadeSpeed;
			this.audioChannels[idx].targetVolume = targetVolume;

		}else {

			this.audioChannels[idx].currentVolume = targetVolume;
			this.audioChannels[idx].targetVolume = targetVolume;
		}
	}
	public float GetAudioChannelVolume(int idx) {

		// Reading an unknown channel creates it at volume 1, so clips on channels never set play
		// at full channel volume.
		if(!this.audioChannels.ContainsKey(idx)) {
			
			this.audioChannels.Add(idx, new SimpleAudioChannel(idx, 1f));
		}

		return this.audioChannels[idx].currentVolume;
	}

	private void destroyClipData(SimpleAudioClipData clipData) {
	
		if(clipData == null) return;

		if(this.activeAudioClips.Contains(clipData)) this.activeAudioClips.Remove(clipData);
		if(clipData.source != null) Destroy(clipData.source.gameObject);

		// Callers holding the returned data can check this flag to see that the clip has ended.
		clipData.isDisposed = true;
	}

	public override void DisposeAllResources() {

	
	}

	public void KillSoundChannel(int audioChannelIdx, float fadeSpeed = 0f) {
		
		int count = this.activeAudioClips.Count;
		
		while(--count > -1) {
			
			if(this.activeAudioClips[count].audioChannelIdx == audioChannelIdx) {
				
				// Zero removes matching clips at once; any other speed fades them out through
				// Stop.
				if(fadeSpeed == 0f) {

					this.destroyClipData(this.activeAudioClips[count]);
				}else {

					this.Stop(this.activeAudioClips[count], fadeSpeed);
				}
			}
		}
	}

	public string FindClosestAvailableKey(string key) {

		// Dictionary entries are checked in enumeration order, so a partial match found first wins
		// over a later exact one; the result is null when nothing matches.
		key = key.ToLower();

		foreach(KeyValuePair<string, string> item in this.jitKeyPathRelations) {

			if(item.Key == key) return key;

			if(item.Key.Contains(key)) return item.Key;

			if(key.Contains(item.Key)) return item.Key;
		}

		return null;
	}
}
