/*
 * Gives every test class a shared base: the constructor resets the engine, and static helpers
 * create named GameObjects with components, step 0.02 second frames and read prefs. BuildMenu
 * wires a MainMenuController by reflection, giving each public Transform field a screen object and
 * each public TextMesh field a text, then adds the truck chooser and options and runs one frame.
 * Shown and Send read and drive that menu, so BuildMenu must run before them. The engine, prefs
 * and bindings are reached statically, so parallel test runs are turned off for the assembly.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the objects that a scene would hold, with their fields set, on a fresh engine stand-in.
public abstract class Scene
{
	protected MainMenuController menu;
	protected ChooseTruckController chooser;
	protected GameOptions options;

	protected Scene()
	{
		// Runs before every test because xUnit constructs a new instance per test; the tests
		// expect to start with no prefs saved and nothing reported.
		Engine.Reset();
	}

	protected static Transform Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so x and y are local to the parent.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.transform;
	}

	protected static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new()
	{
		return Obj(name, parent, x, y).gameObject.AddComponent<T>();
	}

	protected static TextMesh Text(string name, Transform parent)
	{
		TextMesh tm = Add<TextMesh>(name, parent);
		// Gives the text a renderer, from which the colour checks read the material.
		tm.gameObject.AddComponent<Renderer>();
		return tm;
	}

	protected static void Run(float seconds)
	{
		// Steps fixed 0.02 second frames until the time is reached, so Run(1) runs about 50
		// frames; the float sum can add or drop one frame.
		for (float t = 0; t < seconds; t += 0.02f)
		{
			Engine.Frame(0.02f);
		}
	}

	// A truck on the truck layer, with its sounds.
	protected static CarSounds Truck()
	{
		CarSounds truck = Add<CarSounds>("Truck");
		truck.gameObject.layer = 8;
		truck.gameObject.AddComponent<Rigidbody>();
		truck.gameObject.AddComponent<Collider>();
		truck.engineSounds = new[] { new AudioClip("engine", 2) };
		truck.suspensionSounds = new[] { new AudioClip("suspension0", 0.5f), new AudioClip("suspension1", 0.5f) };
		truck.crashSounds = new[] { new AudioClip("crash", 0.5f) };
		return truck;
	}

	// The truck's one-shot sound now playing, if any.
	protected static AudioSource OneShot(CarSounds truck)
	{
		return truck.transform.Find("1sAudio").GetComponent<AudioSource>();
	}

	static FieldInfo[] Screens()
	{
		// Every public Transform field of the controller counts as a screen.
		return typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(Transform)).ToArray();
	}

	// The menu scene: its screens and texts under the menu, the truck chooser on its screen, the
	// options screen's GameOptions; then the first frame.
	protected void BuildMenu()
	{
		menu = Add<MainMenuController>("Menu");
		foreach (FieldInfo f in Screens())
		{
			// Each screen is a child of the menu named after its field, so Shown can report it by
			// that name.
			f.SetValue(menu, Obj(f.Name, menu.transform));
		}
		foreach (FieldInfo f in typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(TextMesh)))
		{
			f.SetValue(menu, Text(f.Name, menu.transform));
		}
		// Ten race lines, one per race of a location, for the final score screen.
		menu.tmFinalScoreRace = Enumerable.Range(1, 10).Select(i => Text("race" + i, menu.transform)).ToArray();

		Transform screen = menu.tStateChooseTruck;
		chooser = screen.gameObject.AddComponent<ChooseTruckController>();
		chooser.leftPos = Obj("left", screen, -10);
		chooser.centerPos = Obj("center", screen);
		chooser.rightPos = Obj("right", screen, 10);
		chooser.truckPack1 = Obj("pack1", screen);
		chooser.truckPack2 = Obj("pack2", screen);
		chooser.truckPack3 = Obj("pack3", screen);
		chooser.truckRoot = Obj("truck", screen);
		chooser.truckRoot.gameObject.AddComponent<Renderer>();
		TruckPaintSelector paint = chooser.truckRoot.gameObject.AddComponent<TruckPaintSelector>();
		// Sixteen paint materials named paint0 to paint15 for the paint selector.
		paint.paints = Enumerable.Range(0, 16).Select(i => new Material { name = "paint" + i }).ToArray();
		paint.chooser = chooser;
		chooser.purchasedNotifierNode = menu.transform;

		options = menu.tStateOptions.gameObject.AddComponent<GameOptions>();
		options.optionChangedNotifierNode = menu.transform;
		// One frame lets start-up code run before the test acts.
		Engine.Frame(0.02f);
	}

	// The name of the one screen at x = 0; every other screen is at x = 1000.
	protected string Shown()
	{
		FieldInfo[] screens = Screens();
		// Fails the test if any screen sits anywhere but 0 or 1000. The result is empty if no
		// screen is shown, and comma-joined if several are.
		Assert.All(screens, f => Assert.Contains(((Transform)f.GetValue(menu)).position.x, new[] { 0f, 1000f }));
		return string.Join(",", screens.Where(f => ((Transform)f.GetValue(menu)).position.x == 0).Select(f => f.Name));
	}

	protected void Send(params string[] messages)
	{
		foreach (string m in messages)
		{
			// Each name is sent in turn, as a button press would be, so Send("A", "B") is two
			// presses in that order.
			menu.SendMessage(m);
		}
	}

	protected static int Pref(string key)
	{
		// -99 stands for an absent key, so a stored 0 can be told apart from no value.
		return PlayerPrefs.GetInt(key, -99);
	}
}
