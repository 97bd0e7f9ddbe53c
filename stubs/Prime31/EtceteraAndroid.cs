// Stand-in for the Prime31 Etcetera (Android) plug-in: the review prompt (askForReview, resetAskForReview), recorded and logged instead of shown, written from the game's callers.
using UnityEngine;

public static class EtceteraAndroid
{
	// what the game asked for when it asked for a review
	public class ReviewRequest
	{
		public int launchesUntilPrompt;
		public int hoursUntilFirstPrompt;
		public int hoursBetweenPrompts;
		public string title;
		public string message;
		public bool isAmazonAppStore;
	}

	// the last review request since the last reset (null: none)
	public static ReviewRequest LastReviewRequest { get; private set; }
	// how many review requests since the last reset
	public static int ReviewRequestCount { get; private set; }

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		ReviewRequest request = new ReviewRequest();
		request.launchesUntilPrompt = launchesUntilPrompt;
		request.hoursUntilFirstPrompt = hoursUntilFirstPrompt;
		request.hoursBetweenPrompts = hoursBetweenPrompts;
		request.title = title;
		request.message = message;
		request.isAmazonAppStore = isAmazonAppStore;
		LastReviewRequest = request;
		ReviewRequestCount++;
		Debug.Log("[EtceteraAndroid] askForReview \"" + title + "\": \"" + message + "\" (after " + launchesUntilPrompt + " launches, "
			+ hoursUntilFirstPrompt + " h first, " + hoursBetweenPrompts + " h between" + (isAmazonAppStore ? ", Amazon store" : "") + ")");
	}

	public static void resetAskForReview()
	{
		LastReviewRequest = null;
		ReviewRequestCount = 0;
		Debug.Log("[EtceteraAndroid] resetAskForReview");
	}
}
