using UnityEngine;

public class DropShadow : MonoBehaviour
{
	const float FADE_DURATION = 0.5f;

	public TextMesh text;
	public TextMesh shadow;

	bool fading;
	float alpha;

	// a text that shows when the scene loads fades from the alpha it loads with
	void Awake()
	{
		alpha = text.renderer.material.GetColor("_Color").a;
	}

	void SetText(string s)
	{
		text.text = s;
		shadow.text = s;
	}

	void SetFadeAlpha(float a)
	{
		alpha = a;
		SetAlpha(text);
		SetAlpha(shadow);
	}

	// enabled holds the text, disabled fades it out
	void SetFadeEnabled(bool b)
	{
		fading = !b;
	}

	void SetAlpha(TextMesh tm)
	{
		Color c = tm.renderer.material.GetColor("_Color");
		c.a = alpha;
		tm.renderer.material.SetColor("_Color", c);
	}

	void Update()
	{
		if (fading && alpha > 0)
		{
			SetFadeAlpha(Mathf.Clamp01(alpha - Time.deltaTime / FADE_DURATION));
		}
	}
}
