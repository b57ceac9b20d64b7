/*
 * Moves the object to the camera view's left or right edge, on the side its local x already lies.
 */
using UnityEngine;

public class AlignLeftRight : MonoBehaviour
{
	public Camera c;
 
	void Awake()
	{
		if (c == null)
		{
			c = Camera.main;
		}
		float sz = c.orthographicSize;
		Vector3 loc = transform.localPosition;
		float dir = (loc.x < 0) ? -1 : 1;
		loc.x = dir * sz * ((float)Screen.width / Screen.height);
		transform.localPosition = loc;
	}
}
