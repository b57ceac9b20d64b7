/*
 * Darkens a UI overlay as a layer-8 object sinks through this trigger; Start disables the
 * component if the overlay is absent, and FadeToBlack sets its alpha from depth every 0.05 s.
 */
using UnityEngine;
using System.Collections;

public class DarknessTrigger : MonoBehaviour 
{
	Darkness darkObject;
	bool bRunning;
	GameObject go;

	Transform uiDarkness;
	
	// Use this for initialization
	void Start()
	{
		Transform t = transform.Find("/@Ui/Darkness");
		if (t)
		{
			darkObject = t.GetComponent<Darkness>();
		}
		if (darkObject == null)
		{
			enabled = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (enabled && other.gameObject.layer == 8)	// truck layer 
		{
			if (!bRunning)
			{
				go = other.gameObject;
				// Only set here, so once the loop runs later entries are ignored.
				bRunning = true;
				StartCoroutine( FadeToBlack() );
			}
		}
	}

	IEnumerator FadeToBlack()
	{
		while (bRunning)
		{
			float posy = go.transform.position.y;
			// 0 at the trigger's top, 1 halfway down; e.g. bounds y 10 to 0 and object at 7.5 give
			// 0.5. Above the top clamps to 0, hiding the overlay.
			float t = Mathf.Clamp01( (posy - collider.bounds.max.y) / (0.5f * (collider.bounds.min.y - collider.bounds.max.y)) );
	
			if (t > 0)
			{
				if (darkObject.renderer.enabled == false)
				{
					darkObject.renderer.enabled = true;
				}

				Color c = darkObject.renderer.material.GetColor("_Color");
				c.a = t;

				darkObject.renderer.material.SetColor("_Color", c);
				if (t > 0.7f)
				{
					PlayerPrefs.SetInt("abyss", 1);
				}
			}
			else if (darkObject.renderer.enabled)
			{
				darkObject.renderer.enabled = false;
			}

            yield return new WaitForSeconds(0.05f);
		}
	}
}
