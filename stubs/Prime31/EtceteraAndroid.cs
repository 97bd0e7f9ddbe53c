// Stand-in for the Prime31 Etcetera (Android) plug-in: the review prompt (askForReview, resetAskForReview), counted and logged instead of shown, written from the game's callers.
using UnityEngine;

public static class EtceteraAndroid
{
	// how many review requests since the last reset
	public static int ReviewRequestCount { get; private set; }

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		ReviewRequestCount++;
		Debug.Log("[EtceteraAndroid] askForReview \"" + title + "\": \"" + message + "\" (after " + launchesUntilPrompt + " launches, "
			+ hoursUntilFirstPrompt + " h first, " + hoursBetweenPrompts + " h between" + (isAmazonAppStore ? ", Amazon store" : "") + ")");
	}

	public static void resetAskForReview()
	{
		ReviewRequestCount = 0;
		Debug.Log("[EtceteraAndroid] resetAskForReview");
	}
}
