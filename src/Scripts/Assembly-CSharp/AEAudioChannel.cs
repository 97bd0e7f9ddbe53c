/*
 * Named integer indices for the audio channels, plus a helper that applies one volume to the
 * game-side channels.
 */
using UnityEngine;

public static class AEAudioChannel {

	public const int standard = 0;
	public const int mainMenu = 1;
	public const int worldLayer = 2;
	public const int airportLayer = 3;
	public const int sharedLayers = 4;
	public const int miniGame = 5; 

	/// <summary>
	/// Gives miniGame, worldLayer, airportLayer and sharedLayers the same value and the same 0.65
	/// third argument, while standard and mainMenu are left untouched.
	/// </summary>
	public static void SetGameAudioChannels(float value) {

		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.miniGame, value, 0.65f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.worldLayer, value, 0.65f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.airportLayer, value, 0.65f);
		GRPCore.Instance.simpleAudioManager.SetAudioChannelVolume(AEAudioChannel.sharedLayers, value, 0.65f);
	}
}
