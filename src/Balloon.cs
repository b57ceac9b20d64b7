using UnityEngine;

public class Balloon : MonoBehaviour 
{
	public float speed = 0.25f;

	// Use this for initialization
	void Start () 
	{
		// The balloon stays idle until it is first seen, so off-screen balloons do not rise.
		enabled = false;
	}
	
	// enable movement
	void OnBecameVisible()
	{
		enabled = true;
	}
	
	// cut movement when off-screen
	void OnBecameInvisible()
	{
		enabled = false;
	}

	// Update is called once per frame
	void Update () 
	{
		Vector3 loc = transform.position;
		loc.y += speed * Time.deltaTime;
		transform.position = loc;
	}
}
