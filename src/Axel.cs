/*
 * Draws a thin line between two wheels and gives each wheel's DriveTrain, when present, a
 * reference to this axle; BreakAxel hides the line and stops updating it.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Axel : MonoBehaviour 
{
	LineRenderer lr;
	public Transform[] wheels;

	bool broken;

	void Start () 
	{
		lr = GetComponent<LineRenderer>();
		lr.SetVertexCount(2);
		lr.SetWidth(0.05f, 0.05f);

		DriveTrain dt = wheels[0].GetComponent<DriveTrain>();
		if (dt)
		{
			dt.theAxel = this;
		}
		dt = wheels[1].GetComponent<DriveTrain>();
		if (dt)
		{
			dt.theAxel = this;
		}

		broken = false;
	}

	public void BreakAxel()
	{
		lr.renderer.enabled = false;
		broken = true;
	}

	void LateUpdate () 
	{
		if (!broken)
		{
			// LateUpdate runs after Update, so the line uses this frame's wheel positions.
			lr.SetPosition(0, wheels[0].position);
			lr.SetPosition(1, wheels[1].position);
		}
	}
}
