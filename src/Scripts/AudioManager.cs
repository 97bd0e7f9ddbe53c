using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main Audio Controller
/// </summary>
public class AudioManager : JITResourceLoader
{

	AudioClip emptyClip;
	[SerializeField] bool JustDontLoadAnySounds = false;

	#region Dictionaries

	// Source Dictionaries
	private Dictionary<string, AudioSource> sources2d;
	private Dictionary<Transform, AudioSource> sources3d;

	Dictionary<AudioSource, AudioSourceSettings> settings = new Dictionary<AudioSource, AudioSourceSettings>();

	// AudioSource Dictionaries
	private Dictionary<AudioSource, float> pitchBends;
	private Dictionary<AudioSource, float> faders = new Dictionary<AudioSource, float>();
	private Dictionary<AudioSource, float> panFades;

	//variation dictionary
	private Dictionary<AirportEntityType, AudioClip> entitySounds = new Dictionary<AirportEntityType, AudioClip>();
	//voice number variation dictionary
	private Dictionary<int, int> voices = new Dictionary<int, int>();
	#endregion

	#region Variables
	//MASTER VOLUME! Number between 0 and 1
	public float masterVolume;

	//VoCabulary
	private List<string> voiceOverQueue = new List<string>();

	//purge timer. Every now and then the dictionaires are cleared from empty data
	private float purgeTimer = 5;

	//name prefixes of the created source objects
	private string prefix3d = "3D audio: ";
	private string prefix2d = "2D audio: ";
	#endregion
	#region  inspector

	//bendspeed for an immediate pitch change
	[SerializeField] private float bendSpeed = 0.1f;

	#endregion

	#region default
	private float masterTarget = 1;
	private float masterFadeSpeed = .5f;

	/// <summary>
	/// Instantiates the dictionaries and keeps this object alive between levels until manually destroyed
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
		float time = Time.realtimeSinceStartup;
		emptyClip = (AudioClip)Resources.Load("emptyClip", typeof(AudioClip));
		pitchBends = new Dictionary<AudioSource, float>();
		panFades = new Dictionary<AudioSource, float>();
		sources2d = new Dictionary<string, AudioSource>();
		sources3d = new Dictionary<Transform, AudioSource>();

	}
	private void OnDestroy()
	{
		Debug.Log("Give me some stacktrace!");
	}
	private AudioClip GetAudioClips(string key)
	{
		return (AudioClip)GetAssetByKey(key, true);
	}
	/// <summary>
	/// Adds a new 3D/2D AudioSource when neccesary
	/// </summary>
	/// <param name="clip">string</param>
	/// <param name="volume">float</param>
	/// <param name="emitter">Transform, this emitter is used for the unique key! To have multiple playbacks of the same file you need to create multiple objects to use as emitters</param>
	/// <param name="loop">can it loop?</param>
	/// <returns></returns>
	private bool AddSource(string clip, float volume, Transform emitter, bool loop = false, float range = 10000, AnimationCurve curve = null)
	{
		AudioClip newClip = GetAudioClips(clip);
		if (newClip == null)
		{
			return false;
		}
		if (emitter != null)
		{
			GameObject source = new GameObject(prefix3d + clip);
			source.transform.parent = emitter;
			source.transform.localPosition = Vector3.zero;
			AudioSource aSource = source.AddComponent<AudioSource>();
			aSource.clip = newClip;
			aSource.dopplerLevel = 0;
			settings.Add(aSource, new AudioSourceSettings());
			aSource.volume = volume;
			aSource.minDistance = 300;
			settings[aSource].volume = volume;
			settings[aSource].range = range;
			settings[aSource].curve = curve;
			if (loop)
			{
				sources3d.Add(emitter, aSource);
				Play3D(clip, emitter, volume, loop, range, null);
			}
			else
			{
				aSource.Play();
				Destroy(source, aSource.clip.length);
			}
			if (!emitter.active)
			{

				aSource.enabled = false;
			}
		}
		else
		{
			GameObject source = new GameObject(prefix2d + clip);
			source.transform.position = Vector3.zero;
			source.transform.parent = transform;

			AudioSource aSource = source.AddComponent<AudioSource>();
			aSource.clip = newClip;
			aSource.dopplerLevel = 0;
			settings.Add(aSource, new AudioSourceSettings());
			aSource.minDistance = 300;
			aSource.maxDistance = range;
			aSource.rolloffMode = AudioRolloffMode.Linear;
			aSource.volume = volume * masterVolume;
			// add to dictionary
			sources2d.Add(clip, aSource);
			settings[aSource].volume = volume;
			settings[aSource].toVolume = 1;
			aSource.loop = loop;
			//play
			Play2D(clip, volume);
		}
		return true;
	}
	#endregion

	#region 3D
	/// <summary>
	/// Sets the pitch of a source
	/// </summary>
	/// <param name="clip">name of the clip</param>
	/// <param name="emitter">emitter of the source, from which you can extract the pitch</param>
	public void Pitch(string clip, Transform emitter, float pitch)
	{
		AudioSource source = SourceExcists(clip, emitter);
		if (source != null)
			source.pitch = pitch;
	}
	/// <summary>
	/// Pauses a clip
	/// </summary>
	/// <param name="clip">name of the clip</param>
	public void Pause(string clip)
	{
		AudioSource source = SourceExcists(clip);
		if (source != null)
			source.Pause();
	}
	/// <summary>
	/// Pauses a clip
	/// </summary>
	/// <param name="clip">name of the clip</param>
	/// <param name="emitter">emitter of the source</param>
	public void Pause(string clip, Transform emitter)
	{
		AudioSource source = SourceExcists(clip, emitter);
		if (source != null)
			source.Pause();
	}
	/// <summary>
	/// Pauses a clip
	/// </summary>
	/// <param name="sourceKey">emitter of the source</param>
	public void Pause(Transform sourceKey)
	{
		AudioSource source = SourceExcists(sourceKey);
		if (source != null)
			source.Pause();
	}
	/// <summary>
	/// Toggles the mute state of a source
	/// </summary>
	/// <param name="source">emitter of the source</param>
	public void Mute(Transform source)
	{
		if (!sources3d.ContainsKey(source))
			return;
		sources3d[source].enabled = !sources3d[source].enabled;
	}
	/// <summary>
	/// Sets the mute state of a source
	/// </summary>
	/// <param name="source">emitter of the source</param>
	/// <param name="value">true is mute, false is playing</param>
	public void Mute(Transform source, bool value)
	{
		if (sources3d.ContainsKey(source))
			sources3d[source].enabled = value;
	}
	/// <summary>
	/// Sets the mute state of a source
	/// </summary>
	/// <param name="source">emitter of the source</param>
	/// <param name="value">true is mute, false is playing</param>
	public void Mute(string source, bool value)
	{
		if (sources2d.ContainsKey(source))
			sources2d[source].enabled = value;
	}
	/// <summary>
	/// Fades all volumes of currently playing sources by a target volume unless they're specified in the exceptions
	/// </summary>
	/// <param name="exceptions">List of source names</param>
	public void FadeAllBut(List<string> exceptions, float target = 0)
	{
		foreach (var key in new List<string>(sources2d.Keys))
		{
			AudioSource source = sources2d[key];
			if (source == null)
			{
				sources2d.Remove(key);
				continue;
			}
			if (!exceptions.Contains(source.clip.name))
			{
				Fade(source.clip.name, 1, target);
			}
		}

		foreach (var source in sources3d.Values)
		{
			if (source == null)
			{
				continue;
			}
			if (!exceptions.Contains(source.clip.name))
			{
				Fade(source.transform.parent, 1, target);
			}
		}
	}
	/// <summary>
	/// Usage of 2D function at 3D audio sources. So the volume is fixed, no panning going on, no need to pass any AudiosourceSettings
	/// </summary>
	/// <param name="clip">clip name (passed into a Dictionary, so needs to be unique)</param>
	/// <param name="emitter">unique emitter, to spawn many of the same source create a new emitter for every one of them</param>
	/// <param name="volume">volume uses RMS! Starts at 0, 1f means no volume decay, values above 1 are now allowed!</param>
	/// <param name="loop">does it loop</param>
	/// <param name="range">decay -> distance where the volume is reduced to 0</param>
	/// <param name="curve">use a curve to manipulate the volume fall off -> normalized by <paramref name="range"/> volume decay is AnimationCurve.Evaluate(distanceToPlayer/range)</param>
	public void Play3D(string clip, Transform emitter, float volume = 1, bool loop = false, float range = 200, AnimationCurve curve = null)
	{
		AudioSource source = SourceExcists(clip, emitter);
		if (source != null)
		{
			Mute(emitter, true);
			if (!source.isPlaying)
			{
				source.volume = volume;
				settings[source].volume = volume;
				settings[source].range = range;
				source.dopplerLevel = 0;
				source.loop = loop;
				source.dopplerLevel = 0;
				source.Play();
			}
		}
		else
		{
			AddSource(clip, volume, emitter, loop, range, curve);
		}
	}

	#endregion
	#region 2D
	/// <summary>
	/// Queues a voiceover
	/// </summary>
	/// <param name="name"></param>
	/// <param name="volume"></param>
	public void PlayQueue(string name, float volume = .5f)
	{
		if (GetAudioClips(name) == null)
			return;
		if (voiceOverQueue.Count == 0)
		{
			Play2D(name, volume);
		}
		voiceOverQueue.Add(name);
	}
	/// <summary>
	/// Queues a voiceover, but cancels the current playing voiceover and replaces it with the new one. This way no voiceovers are lost
	/// </summary>
	/// <param name="name"></param>
	/// <param name="volume"></param>
	public void PlayQueueverOverride(string name, float volume = .5f)
	{
		if (GetAudioClips(name) == null)
			return;
		if (voiceOverQueue.Count != 0)
		{
			//removes the old source and replaces the queued name. in case it is not playing yet :/
			RemoveSource(voiceOverQueue[0]);
			voiceOverQueue[0] = name;
		}
		else
		{
			voiceOverQueue.Add(name);
		}
		Play2D(name, volume);
	}
	public void PlayQueueIfNonePlaying(string name, float volume = .5f)
	{
		if (GetAudioClips(name) == null)
			return;
		if (voiceOverQueue.Count == 0)
		{
			Play2D(name, volume);
			voiceOverQueue.Add(name);
		}
	}
	/// <summary>
	/// Plays a 2D audio file with pan 0
	/// </summary>
	/// <param name="clip"> clipname</param>
	public void Play2D(string clip)
	{
		Play2D(clip, 1, false);
	}
	/// <summary>
	/// Figures out if the source already exists or not, adds new source if not.
	/// </summary>
	/// <param name="clip">name of the audio file</param>
	/// <param name="volume">float volume 0 = mute, 1 = default volume, any value above is possible</param>
	/// <param name="looping">should the file loop</param>
	/// <param name="pan">lerps between the left and the right speaker: range -1 - 1</param>
	public void Play2D(string clip, float volume, bool looping = false, float pan = 0)
	{
		AudioSource source = SourceExcists(clip);
		if (source != null)
		{
			if (!source.isPlaying)
			{
				source.volume = volume;
				source.Play();
				source.pan = pan;
			}
			else
			{
				source.volume = volume;
				source.Play();
				source.pan = pan;
			}
		}
		else
		{
			if (AddSource(clip, volume, null, looping))
				sources2d[clip].pan = pan;
		}
	}
	#endregion

	#region Modifiers
	/// <summary>
	/// Removes a source and clears the dictionaries if needed
	/// </summary>
	/// <param name="source">Emitter of the AudioSource</param>
	public void RemoveSource(Transform source)
	{
		if (sources3d.ContainsKey(source))
		{
			if (faders.ContainsKey(sources3d[source]))
				faders.Remove(sources3d[source]);
			if (panFades.ContainsKey(sources3d[source]))
				panFades.Remove(sources3d[source]);
			if (pitchBends.ContainsKey(sources3d[source]))
				pitchBends.Remove(sources3d[source]);

			settings.Remove(sources3d[source]);
			Destroy(sources3d[source].gameObject);
			sources3d.Remove(source);
		}
	}
	/// <summary>
	/// Removes a source and clears the dictionaries if needed
	/// </summary>
	/// <param name="key">ClipName</param>
	public void RemoveSource(string clip)
	{
		if (sources2d.ContainsKey(clip))
		{
			if (faders.ContainsKey(sources2d[clip]))
				faders.Remove(sources2d[clip]);
			if (panFades.ContainsKey(sources2d[clip]))
				panFades.Remove(sources2d[clip]);
			if (pitchBends.ContainsKey(sources2d[clip]))
				pitchBends.Remove(sources2d[clip]);

			settings.Remove(sources2d[clip]);
			Destroy(sources2d[clip].gameObject);
			sources2d.Remove(clip);
		}
	}
	/// <summary>
	/// sees if a source with a similar clip name and emitter already exists. 2D sources use an empty gameobject as an emitter. Emitters are compared based on their value (so the position can be the same but still different sources)
	/// </summary>
	/// <param name="clip"></param>
	/// <param name="emitter"></param>
	/// <returns></returns>
	public AudioSource SourceExcists(string clip)
	{
		if (sources2d.ContainsKey(clip))
		{
			return sources2d[clip];
		}
		return null;
	}
	private AudioSource SourceExcists(Transform target)
	{
		if (sources3d.ContainsKey(target))
		{
			return sources3d[target];
		}
		return null;
	}
	private AudioSource SourceExcists(string clip, Transform target)
	{
		if (sources3d.ContainsKey(target))
		{
			return sources3d[target];
		}
		else if (sources2d.ContainsKey(clip))
		{
			return sources2d[clip];
		}
		return null;
	}
	/// <summary>
	/// modifies the target source
	/// </summary>
	/// <param name="source">the clip name of the AudioSource</param>
	/// <param name="volume">the volume 0 - 1</param>
	public void SetVolume(string clipname, float volume)
	{
		sources2d[clipname].volume = volume;
	}
	/// <summary>
	/// modifies the target source
	/// </summary>
	/// <param name="source">the name of the AudioSource</param>
	/// <param name="volume">the volume 0 - 1</param>
	public void SetVolume(Transform trans, float volume)
	{
		sources3d[trans].volume = volume;
	}
	/// <summary>
	/// Fades specific source to target volume at speed with volume times master volume until it reaches the target.
	/// </summary>
	/// <param name="source">source</param>
	/// <param name="speed">speed of fade</param>
	/// <param name="toVolume">target volume</param>
	public void Fade(string name, float speed, float toVolume = 0)
	{
		AudioSource source = SourceExcists(name);
		Mute(name, true);
		FadeSource(source, speed, toVolume);
	}
	/// <summary>
	/// Fades specific source to target volume at speed with volume times mastervolume until it reaches the target.
	/// </summary>
	/// <param name="emitter">source emitter</param>
	/// <param name="speed">speed of fade</param>
	/// <param name="toVolume">target volume</param>
	public void Fade(Transform emitter, float speed, float toVolume = 0)
	{
		AudioSource source = SourceExcists(emitter);
		Mute(emitter, true);
		FadeSource(source, speed, toVolume);
	}
	private void FadeSource(AudioSource source, float speed, float toVolume)
	{
		if (source != null)
		{
			if (toVolume < source.volume)
			{
				speed = -speed;
			}

			settings[source].toVolume = toVolume;
			settings[source].volume = source.volume;
			if (faders.ContainsKey(source))
				faders[source] = speed;
			else
				faders.Add(source, speed);
		}
	}
	/// <summary>
	/// Bend Source to pitch value STEPLESS and instantly.
	/// </summary>
	/// <param name="source"></param>
	/// <param name="target"></param>
	public void PitchSet(Transform source, float target)
	{
		AudioSource s = SourceExcists(source);
		if (s == null)
			return;
		s.pitch = target;
		if (pitchBends.ContainsKey(s))
		{
			pitchBends.Remove(s);
		}
	}
	/// <summary>
	/// Bend Source to pitch value STEPLESS and instantly.
	/// </summary>
	/// <param name="source"></param>
	/// <param name="target"></param>
	public void PitchSet(string source, float target)
	{
		AudioSource s = SourceExcists(source);
		if (s == null)
			return;
		s.pitch = target;
		if (pitchBends.ContainsKey(s))
		{
			pitchBends.Remove(s);
		}
	}
	/// <summary>
	/// Bend Source to pitch value STEPLESS
	/// </summary>
	/// <param name="source">AudioSource</param>
	/// <param name="target">float</param>
	public void PitchBend(string name, float target)
	{
		PitchBend(SourceExcists(name), target);
	}
	/// <summary>
	/// Bend Source to pitch value STEPLESS
	/// </summary>
	/// <param name="source">AudioSource</param>
	/// <param name="target">float</param>
	public void PitchBend(Transform source, float target)
	{
		Mute(source, true);
		PitchBend(SourceExcists(source), target);
	}
	private void PitchBend(AudioSource source, float target)
	{
		if (source != null)
		{
			if (pitchBends.ContainsKey(source))
			{
				pitchBends[source] = target;
			}
			else
			{
				pitchBends.Add(source, target);
			}
		}
	}
	#endregion
	#region masterAdjusting
	/// <summary>
	/// Directly set the master volume to a value. (hard)
	/// </summary>
	/// <param name="volume"></param>
	public void SetMasterHard(float volume)
	{
		masterVolume = volume;
	}
	/// <summary>
	/// Gradually fades from current master value to a target value with provided fade speed
	/// </summary>
	/// <param name="volume">Desired value of the master volume</param>
	/// <param name="fadeSpeed">Desired fade speed (typically something like 0.5)</param>
	public void SetMasterFade (float volume, float fadeSpeed)
	{
		masterTarget = volume;
		masterFadeSpeed = fadeSpeed;
		foreach (var item in sources2d)
		{
			Fade(item.Key, 0.5f, settings[item.Value].volume * volume);
		}
	}
	/// <summary>
	/// Fades master without fading anything else.
	/// </summary>
	/// <param name="targetVol"></param>
	/// <param name="fadeSpeed"></param>
	public void FadeOnlyMaster(float targetVol, float fadeSpeed)
	{
		masterTarget = targetVol;
		masterFadeSpeed = fadeSpeed;
	}
	#endregion
	/// <summary>
	/// Panning fade on a 2D audio source
	/// </summary>
	/// <param name="name"></param>
	/// <param name="toPan">float between -1 and 1</param>
	public void PanFade(string name, float toPan)
	{
		if (!sources2d.ContainsKey(name))
		{
			return;
		}
		//source does exist
		AudioSource target = sources2d[name];
		if (panFades.ContainsKey(target))
		{
			panFades[target] = toPan;
		}
		else
		{
			panFades.Add(target, toPan);
		}
	}
	#region Updates
	/// <summary>
	/// Handles all the modification updates. Fades and Bends. (and Lerps)
	/// </summary>
	public void Update()
	{
		// voiceover queue currently playing
		if (voiceOverQueue.Count != 0)
		{
			// gets the first voiceover in queue which is playing and makes sure the source is removed from the dictionary and the queue list
			if (!sources2d[voiceOverQueue[0]].isPlaying)
			{
				RemoveSource(voiceOverQueue[0]);
				voiceOverQueue.RemoveAt(0);
				if (voiceOverQueue.Count != 0)
				{
					Play2D(voiceOverQueue[0]);
				}
			}
		}

		#region Purging empty dictionary entries over time
		// Purging empty enries from dictionaries every n sec. this stops the null reference exceptions
		purgeTimer -= Time.deltaTime;
		if (purgeTimer <= 0)
		{
			List<string> toRemove = new List<string>();
			List<Transform> toRemove3d = new List<Transform>();
			purgeTimer = 10;
			foreach (var item in sources2d)
			{
				if (item.Value == null)
				{
					toRemove.Add(item.Key);
				}
			}
			foreach (var item in toRemove)
			{
				sources2d.Remove(item);
			}
			foreach (var item in sources3d)
			{
				if (item.Value == null)
				{
					toRemove3d.Add(item.Key);
				}
			}
			foreach (var item in toRemove3d)
			{
				sources3d.Remove(item);
			}
		}
		#endregion
		#region Updating
		// enumarete through the volume fades
		foreach (var faderInst in faders)
		{
			AudioSource currentSource = faderInst.Key;
			float speed = faderInst.Value;
			currentSource.volume += speed * Time.deltaTime;
			if (speed > 0)
			{
				// fade up
				if (currentSource.volume >= settings[currentSource].toVolume)
				{
					// faded up
					currentSource.volume = settings[currentSource].toVolume;
					faders.Remove(currentSource);
					break;// to avoid the ienumor error
				}
			}
			else
			{
				//fade down
				if (currentSource.volume <= settings[currentSource].toVolume)
				{
					// faded down
					currentSource.volume = settings[currentSource].toVolume * masterVolume;
					faders.Remove(currentSource);
					break;
				}
			}
		}
		if (pitchBends != null && pitchBends.Count > 0)
		{
			foreach (var pitchBend in pitchBends)
			{
				if (pitchBend.Key == null)
				{
					//got killed between
					continue;
				}
				if (pitchBend.Key.pitch < pitchBend.Value)
				{
					//up
					pitchBend.Key.pitch += bendSpeed * Time.deltaTime;
					if (pitchBend.Key.pitch >= pitchBend.Value)
					{
						pitchBend.Key.pitch = pitchBend.Value;
						pitchBends.Remove(pitchBend.Key);
						break;
					}
				}
				else
				{
					//down
					pitchBend.Key.pitch -= bendSpeed * Time.deltaTime;
					if (pitchBend.Key.pitch <= pitchBend.Value)
					{
						pitchBend.Key.pitch = pitchBend.Value;
						pitchBends.Remove(pitchBend.Key);
						break;
					}
				}
			}
		}
		//3D Sources distance fade and sound distance check
		if (sources3d != null && sources3d.Count > 0)
		{
			foreach (var item in sources3d)
			{
				if (item.Key == null)
				{
					continue;
				}
				if (item.Key.gameObject.active)
				{
					Update3D(item.Value);
				}
			}
		}
		foreach (var panInst in panFades)
		{
			if (panInst.Key.pan < panInst.Value)
			{
				panInst.Key.pan += 3 * Time.deltaTime;
				if (panInst.Key.pan >= panInst.Value)
				{
					panInst.Key.pan = panInst.Value;
					panFades.Remove(panInst.Key);
					break;
				}
			}
			else
			{
				panInst.Key.pan -= 3 * Time.deltaTime;
				if (panInst.Key.pan <= panInst.Value)
				{
					panInst.Key.pan = panInst.Value;
					panFades.Remove(panInst.Key);
					break;
				}
			}
		}
		if (masterTarget != masterVolume)
		{
			if (masterTarget > masterVolume)
			{
				masterVolume += masterFadeSpeed * Time.deltaTime;
				if (masterVolume >= masterTarget)
				{
					masterVolume = masterTarget;
				}
			}
			else
			{
				masterVolume -= masterFadeSpeed * Time.deltaTime;
				if (masterVolume <= masterTarget)
				{
					masterVolume = masterTarget;
				}
			}
		}
		#endregion
	}

	private void Update3D(AudioSource source)
	{
		if (source == null)
		{
			return;
		}
		else
		{
			if (source.transform.parent.gameObject.active)
			{
				if (!source.enabled)
				{
					source.enabled = true;
				}
			}
			if (settings[source].volume == 0)
			{
				return;
			}
			float distance = Vector3.Distance(Camera.main.transform.position, source.transform.position);
			// normalized value
			float curveValue = 1f;
			float targetValue;
			float panValue = MathHelper.GetPosNegAnlge(Camera.main.transform.up, Camera.main.transform.forward, source.transform.position - Camera.main.transform.position);

			if (panValue >= 0)
			{
				panValue = Mathf.Abs(Mathf.Abs(panValue - 90) - 90) / 90;
			}
			else
			{
				panValue = (Mathf.Abs(panValue + 90) - 90) / 90;
			}

			//set the volume based on an animation curve
			if (settings[source].curve != null)
			{
				// Anim curve exists
				curveValue = settings[source].curve.Evaluate(distance / settings[source].range);
				targetValue = curveValue * settings[source].volume;
			}
			else
			{
				//Basic volume falloff formula. Should technically be fine as long as the settings[source].volume is non negative
				targetValue = (1 - (distance / settings[source].range)) * settings[source].volume * curveValue;
			}
			source.volume = targetValue;
			// pan is always from the camera perspective
			source.pan = panValue;
		}
	}
	#endregion
}
