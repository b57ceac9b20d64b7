/*
 * Keeps the camera at its starting offset from the target, scaled by a speed-based zoom and
 * shifted by the target's smoothed velocity.
 */
using UnityEngine;

public class CarCam : MonoBehaviour
{
	public Transform target;
	private Vector3 originalOffset;

	Vector3 pLast;
	Vector3 vel;
	CarSounds carSounds;

	const float CAMFLOAT = 1;

	float speedZoomNow;

	// Use this for initialization
	void Start () 
	{
		vel = Vector3.zero;
		originalOffset = transform.position - target.position;
		carSounds = target.GetComponent<CarSounds>();
		speedZoomNow = GetZoomForSpeed(0f);
	}


	float GetZoomForSpeed(float fSpeed)
	{
		// Speed 10 or less gives the closest view, 60 or more none; e.g. speed 35 yields 0.5, then
		// a factor of 0.8 on narrow screens or 0.875 on wide ones.
		float fZoom = (fSpeed - 10) * 0.02f;
		fZoom = (fZoom < 0) ? 0 : fZoom;
		fZoom = (fZoom > 1) ? 1 : fZoom;
		fZoom = 1f - fZoom;
		if (Screen.width >= 1024) 
		{
			fZoom = 1f - fZoom * 0.25f;
		} 
		else 
		{
			fZoom = 1f - fZoom * 0.40f;
		}
		return fZoom;
	}

	// Update is called once per frame
	void Update () 
	{
		vel += 0.99f * Time.deltaTime * (target.rigidbody.velocity - vel);
		Vector3 vel2 = vel;
		// Shifts the camera against horizontal motion and slightly with vertical motion, keeping
		// it on its z.
		vel2.x *= -0.1f;
		vel2.z = 0;
		vel2.y *= 0.1f;
		float newZoom = GetZoomForSpeed(carSounds.GetDriveSpeed());
		float changeZoom = (newZoom - speedZoomNow) * Mathf.Clamp01(15f * Time.deltaTime);
		speedZoomNow += changeZoom;
		transform.position = (originalOffset * speedZoomNow) + target.position + vel2;
	}
}
