/*
 * Keeps the rigidbody on its z plane until TriggerWipeout, acting once, frees all axes.
 */
using UnityEngine;

public class Chassis : MonoBehaviour 
{
	bool wipeout;

	// Use this for initialization
	void Start () 
	{
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
	}

	void TriggerWipeout()
	{
		if (!wipeout)
		{
			wipeout = true;
			rigidbody.constraints = RigidbodyConstraints.None;
		}
	}

}
