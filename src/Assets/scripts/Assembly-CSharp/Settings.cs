/*
 * Holds the sound and auto-save switches in static fields backed by Unity PlayerPrefs.
 * LoadVariables copies stored values into the fields; SetData updates a field, mutes or resumes
 * audio for sound, then persists it. GetBoolValue reads only the cached fields, so saved choices
 * show only after LoadVariables runs.
 */
using System;
using UnityEngine;

public class Settings
{
	public static string SoundKey = "Sound";

	public static string AutoSaveKey = "AutoSave";

	private static bool soundEnabled = true;

	private static bool autoSaveEnabled = true;

	public static void LoadVariables()
	{
		soundEnabled = LoadDataInto(SoundKey, true);
		autoSaveEnabled = LoadDataInto(AutoSaveKey, true);
	}

	public static void SetData<T>(string key, T value) where T : IConvertible
	{
		if (key == SoundKey)
		{
			soundEnabled = value.ToBoolean(null);
			if (!soundEnabled)
			{
				GRPCore.Instance.simpleAudioManager.MuteAllSound();
			}
			else
			{
				GRPCore.Instance.simpleAudioManager.ResumeAllSound();
			}
			SaveData(key, soundEnabled);
		}
		else if (key == AutoSaveKey)
		{
			autoSaveEnabled = value.ToBoolean(null);
			SaveData(key, autoSaveEnabled);
		}
	}

	public static bool GetBoolValue(string key)
	{
		if (key == SoundKey)
		{
			return soundEnabled;
		}
		if (key == AutoSaveKey)
		{
			return autoSaveEnabled;
		}
		// Any key other than the two known ones reads as false.
		return false;
	}

	private static T LoadDataInto<T>(string key, T defaultValue) where T : IConvertible
	{
		Type typeFromHandle = typeof(T);
		IConvertible convertible = null;
		if (typeFromHandle == typeof(int))
		{
			convertible = (IConvertible)PlayerPrefs.GetInt(key);
		}
		else if (typeFromHandle == typeof(bool))
		{
			int @int = PlayerPrefs.GetInt(key);
			// Booleans are stored as 1 for true and 2 for false, so 0, which GetInt returns for a
			// missing key, yields defaultValue; any other number reads as false.
			convertible = ((@int == 0) ? ((IConvertible)defaultValue) : ((@int != 1) ? ((IConvertible)false) : ((IConvertible)true)));
		}
		else if (typeFromHandle == typeof(string))
		{
			convertible = PlayerPrefs.GetString(key);
		}
		else
		{
			convertible = (IConvertible)defaultValue;
		}
		return (T)convertible;
	}

	private static void SaveData<T>(string key, T value) where T : IConvertible
	{
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(int))
		{
			PlayerPrefs.SetInt(key, value.ToInt32(null));
		}
		else if (typeFromHandle == typeof(bool))
		{
			// False is written as 2, not 0, so a saved false is not mistaken for a missing key on
			// load.
			int @int = (value.ToBoolean(null) ? 1 : 2);
			PlayerPrefs.SetInt(key, @int);
		}
		else if (typeFromHandle == typeof(string))
		{
			PlayerPrefs.SetString(key, value.ToString());
		}
	}
}
