/*
 * Shows announcement text through the drop-shadow text's objects for five seconds, then Update
 * broadcasts SetFadeEnabled false.
 */
using UnityEngine;

public class Announcement : MonoBehaviour
{
	float timeToShow;
	const float SHOW_DURATION = 5;

	public DropShadow dsText;

	// start fading out announcement
	void Start()
	{
		dsText.BroadcastMessage("SetFadeEnabled", false, SendMessageOptions.DontRequireReceiver);
	}


	// wait to fade-out the announcement
	void Update()
	{
		timeToShow -= Time.deltaTime;
		if (timeToShow <= 0)
		{
			dsText.BroadcastMessage("SetFadeEnabled", false, SendMessageOptions.DontRequireReceiver);
		}
	}


	public void Announce(string s)
	{
		// Messages reach every receiver under dsText; DontRequireReceiver avoids errors when none
		// handles one. Announcing again restarts the countdown.
		dsText.BroadcastMessage("SetFadeEnabled", true, SendMessageOptions.DontRequireReceiver);
		dsText.BroadcastMessage("SetFadeAlpha", 1f, SendMessageOptions.DontRequireReceiver);
		dsText.BroadcastMessage("SetText", s, SendMessageOptions.DontRequireReceiver);
		timeToShow = SHOW_DURATION;
		this.enabled = true;
	}
}
