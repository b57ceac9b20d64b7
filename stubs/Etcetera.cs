// Stand-in for the Etcetera plug-in: the review prompt is not shown, only kept and printed.
using UnityEngine;

public static class EtceteraBinding
{
	public static string reviewPrompt;

	public static void askForReview(int launchesUntilPrompting, int hoursUntilFirstPrompt, string title, string message, string iTunesUrl)
	{
		reviewPrompt = title;
		Debug.Log("askForReview: " + title + " " + iTunesUrl);
	}
}
