/*
 * Slides the object vertically to show a notification and back out. Start takes the current y as
 * the shown height and puts the hidden height two sprite heights above it; Notify starts Motion
 * unless it is already running. Motion steps through sliding in, shown and sliding out, waiting
 * each time for t to reach 1, while Update advances t by deltaTime divided by the current state's
 * duration.
 */
using UnityEngine;
using System.Collections;

public class AchievementNotification : MonoBehaviour 
{
	const int SHOWSTATE_HIDDEN = 0;
	const int SHOWSTATE_MOVINGTOSHOW = 1;
	const int SHOWSTATE_SHOWN = 2;
	const int SHOWSTATE_MOVINGTOHIDE = 3;

	
	int showstate;

	/// <summary>
	/// Seconds per state, indexed by showstate: e.g. 0.5 s sliding in, 2 s shown, 0.5 s sliding
	/// out.
	/// </summary>
	float[] moveSpeed = new float[] { 0.1f, 0.5f, 2f, 0.5f };
	float t;
	bool ismoving;

	float yHidden;
	float yShown;

	public bool isShowing()
	{
		return (showstate != SHOWSTATE_HIDDEN);
	}


	void NextState()
	{
		switch (showstate)
		{
			case SHOWSTATE_HIDDEN:
				showstate = SHOWSTATE_MOVINGTOSHOW;
				break;
			case SHOWSTATE_MOVINGTOSHOW:
				showstate = SHOWSTATE_SHOWN;
				break;
			case SHOWSTATE_SHOWN:
				showstate = SHOWSTATE_MOVINGTOHIDE;
				break;
			case SHOWSTATE_MOVINGTOHIDE :
				showstate = SHOWSTATE_HIDDEN;
				break;
		}
		t = 0;
	}


	IEnumerator Motion()
	{
		if (!ismoving)
		{
			ismoving = true;
			showstate = SHOWSTATE_MOVINGTOSHOW;
			t = 0;
			yield return null;   // must wait a frame before starting to move

			while (showstate != SHOWSTATE_HIDDEN) 
			{
				while (t < 1)
				{
					UpdatePosition();
					yield return null;
				}
				// Snapped to exactly 1 so each state ends at its end position despite overshoot.
				t = 1;
				UpdatePosition();
				NextState();
			}

			ismoving = false;
		}
	}

	void UpdateY(float newY)
	{
		Vector3 pos = transform.position;
		pos.y = newY;
		transform.position = pos;

	}

	void UpdatePosition()
	{
		switch (showstate)
		{
			case SHOWSTATE_HIDDEN:
				UpdateY(yHidden);
				break;
			case SHOWSTATE_MOVINGTOSHOW:
				UpdateY(Mathf.Lerp(yHidden, yShown, t));
				break;
			case SHOWSTATE_SHOWN:
				UpdateY(yShown);
				break;
			case SHOWSTATE_MOVINGTOHIDE:
				UpdateY(Mathf.Lerp(yShown, yHidden, t));
				break;
		}
	}

	public void Notify(string achievement)
	{
		if (!ismoving) {
			StartCoroutine( Motion() );
		}
	}

	void Start()
	{
		yShown = transform.position.y;
		PackedSprite ps = GetComponent<PackedSprite>();
		yHidden = yShown + ps.height * 2;

		// start hiding
		ismoving = false;
		showstate = SHOWSTATE_HIDDEN;
		UpdatePosition();
	}

	// Update is called once per frame
	void Update()
	{
		if (ismoving)
		{
			t += Time.deltaTime * (1/moveSpeed[showstate]);
		}
	}

}
