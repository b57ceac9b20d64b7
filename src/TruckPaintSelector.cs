/*
 * Keeps the selected truck index in PlayerPrefs, defaulting to 0, and paints the renderer of the
 * last selector to wake with that truck's material. Next and Prev wrap over TRUCKCOUNT indices and
 * skip trucks the chooser reports locked, so they need an awoken selector; for example, Prev from
 * 0 tries (0 - 1 + 16) % 16 = 15 first.
 */
using UnityEngine;

public class TruckPaintSelector : MonoBehaviour
{
	const int TRUCKCOUNT = 16;

	public Material[] paints;
	public ChooseTruckController chooser;

	static TruckPaintSelector selector;

	void Awake()
	{
		selector = this;
	}

	public static int GetSelected()
	{
		return PlayerPrefs.GetInt("SelectedTruck", 0);
	}

	public static void ChooseDirect(int truck)
	{
		PlayerPrefs.SetInt("SelectedTruck", truck);
		if (selector)
		{
			selector.renderer.material = selector.paints[truck];
		}
	}

	public static void Next()
	{
		Step(1);
	}

	public static void Prev()
	{
		Step(-1);
	}

	// steps through the trucks the player may drive, wrapping
	static void Step(int direction)
	{
		int truck = GetSelected();
		do
		{
			truck = (truck + direction + TRUCKCOUNT) % TRUCKCOUNT;
		}
		while (!selector.chooser.IsTruckUnlocked(truck));
		ChooseDirect(truck);
	}
}
