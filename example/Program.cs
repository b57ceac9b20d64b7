// The start: the host's part for the menu scene and no more. It builds the objects that the scene
// holds (MainMenuController with its screens, and AndroidQuitApp), runs frames with the engine
// stand-in until the application quits, and prints what happened.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

class Program
{
	static void Main()
	{
		MainMenuController menu = new GameObject("Menu").AddComponent<MainMenuController>();
		FieldInfo[] screens = typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(Transform)).ToArray();
		foreach (FieldInfo f in screens)
		{
			GameObject screen = new GameObject(f.Name);
			screen.transform.parent = menu.transform;
			f.SetValue(menu, screen.transform);
		}
		new GameObject("QuitApp").AddComponent<AndroidQuitApp>();

		while (!Application.quitRequested && Engine.frameCount < 1000)
		{
			Engine.Frame(1f / 30f);
			string shown = string.Join(", ", screens.Where(f => ((Transform)f.GetValue(menu)).position.x == 0).Select(f => f.Name));
			Console.WriteLine("frame " + Engine.frameCount + ": screen shown: " + shown);
		}
		Console.WriteLine(Application.quitRequested ? "the application quit: the genuine check answered not genuine" : "still running");
	}
}
