/*
 * Keeps on/off options as ints in PlayerPrefs, where a missing key reads as on (1). ToggleSounds
 * and ToggleOnline are private and reached by message: each flips the stored value, turning 0 into
 * 1 and anything else into 0, then tells optionChangedNotifierNode the option's name if that node
 * is set.
 */
using UnityEngine;

public class GameOptions : MonoBehaviour
{
	public Transform optionChangedNotifierNode;

	public static bool sounds
	{
		get
		{
			return GetIntProperty("sounds") != 0;
		}
	}

	// a missing option counts as on
	public static int GetIntProperty(string name)
	{
		return PlayerPrefs.GetInt(name, 1);
	}

	void ToggleOption(string name)
	{
		PlayerPrefs.SetInt(name, (GetIntProperty(name) != 0) ? 0 : 1);
		if (optionChangedNotifierNode != null)
		{
			optionChangedNotifierNode.SendMessage("HandleOptionChanged", name, SendMessageOptions.DontRequireReceiver);
		}
	}

	void ToggleSounds()
	{
		ToggleOption("sounds");
	}

	void ToggleOnline()
	{
		ToggleOption("online");
	}
}
