using UnityEngine;

public class Darkness : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		// The overlay starts hidden. DarknessTrigger shows it and sets its alpha.
		renderer.enabled = false;
	}
}
