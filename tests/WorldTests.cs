/*
 * Checks the in-race world pieces: the chase camera, the truck's engine and impact sounds, the
 * axle line between wheels, the chassis constraint, the falling-darkness trigger and the balloon.
 * Most tests build a truck with Scene.Truck, feed it drive speed or impacts through CarSounds'
 * static calls and step frames. They then check transforms, audio sources, renderers and prefs.
 */
using UnityEngine;
using Xunit;

public class WorldTests : Scene
{
	[Theory]
	[InlineData(480, 0.6f)]
	[InlineData(1024, 0.75f)]
	public void ChaseCameraZoomsOutWithSpeedAndLeadsWithVelocity(int width, float restZoom)
	{
		// Screen width picks the resting zoom: 480 gives 0.6 and 1024 gives 0.75 of the camera's
		// offset, so a start of z -10 settles at -6 or -7.5.
		Screen.width = width;
		CarSounds truck = Truck();
		CarCam cam = Add<CarCam>("Camera");
		cam.transform.localPosition = new Vector3(0, 2, -10);
		cam.target = truck.transform;
		Run(0.1f);
		Assert.Equal(-10 * restZoom, cam.transform.position.z, 3);
		// 250 frames at speed 60 is five seconds, after which the camera is expected nearly back
		// at its full -10 offset.
		for (int i = 0; i < 250; i++)
		{
			CarSounds.SetDriveSpeed(60);
			Engine.Frame(0.02f);
		}
		Assert.InRange(cam.transform.position.z, -10f, -9.5f);
		// With the truck moving up and right at 10, the camera settles at x -1 and at y 1 plus
		// twice the zoom, which is 2.2 for a width of 480.
		truck.rigidbody.velocity = new Vector3(10, 10, 0);
		Run(10);
		Assert.Equal(-1f, cam.transform.position.x, 1);
		Assert.Equal(1f + 2 * restZoom, cam.transform.position.y, 1);
	}

	[Fact]
	public void EngineSoundFollowsDriveSpeedAndResumes()
	{
		CarSounds truck = Truck();
		Run(0.1f);
		AudioSource engine = truck.audio;
		Assert.True(engine.isPlaying);
		Assert.Equal("engine", engine.clip.name);
		// At rest the engine plays at pitch 0.1 and volume 0.75; ten seconds at speed 45 raise
		// these to 0.4 and 1.
		Assert.Equal(new[] { 0.1f, 0.75f }, new[] { engine.pitch, engine.volume });
		for (int i = 0; i < 500; i++)
		{
			CarSounds.SetDriveSpeed(45);
			Engine.Frame(0.02f);
		}
		Assert.Equal(0.4f, engine.pitch, 2);
		Assert.Equal(1f, engine.volume, 2);
		// The resume message does not restart a stopped engine at once, only on the next frame.
		engine.Stop();
		truck.SendMessage("OnApplicationPause", false);
		Assert.False(engine.isPlaying);
		Engine.Frame(0.02f);
		Assert.True(engine.isPlaying);
	}

	[Fact]
	public void ImpactAndCrashSoundsPlayAtMostOnceASecond()
	{
		CarSounds truck = Truck();
		Run(0.5f);
		// Impacts in the first half second are ignored; 1.1 seconds in, a strength of 0.5 plays
		// suspension1 at volume 0.5.
		CarSounds.PlayImpact(0.5f);
		Assert.Null(OneShot(truck));
		Run(0.6f);
		CarSounds.PlayImpact(0.5f);
		Assert.Equal("suspension1", OneShot(truck).clip.name);
		Assert.Equal(0.5f, OneShot(truck).volume);
		// 0.6 seconds later the one-shot is gone, and an impact only 0.6 seconds after the last
		// one is dropped; waiting 0.5 seconds more lets a 0.8 impact play suspension0.
		Run(0.6f);
		Assert.Null(OneShot(truck));
		CarSounds.PlayImpact(0.8f);
		Assert.Null(OneShot(truck));
		Run(0.5f);
		CarSounds.PlayImpact(0.8f);
		Assert.Equal("suspension0", OneShot(truck).clip.name);
		Run(0.6f);
		// The crash plays at full volume only 0.6 seconds after an impact, so crashes are limited
		// apart from impacts; a second crash 0.6 seconds later is dropped.
		CarSounds.PlayCrash();
		Assert.Equal(1f, OneShot(truck).volume);
		Run(0.6f);
		CarSounds.PlayCrash();
		Assert.Null(OneShot(truck));
	}

	[Fact]
	public void AxleLinesUpItsWheelsUntilBroken()
	{
		Transform[] wheels = { Obj("WheelL", null, -1), Obj("WheelR", null, 1) };
		// The DriveTrain sits on the left wheel, and the first frame is expected to link it to the
		// axle as theAxel.
		DriveTrain drive = wheels[0].gameObject.AddComponent<DriveTrain>();
		Axel axle = Add<Axel>("Axle");
		axle.wheels = wheels;
		Engine.Frame(0.02f);
		LineRenderer line = axle.GetComponent<LineRenderer>();
		Assert.Same(axle, drive.theAxel);
		// The line is 0.05 wide at both ends and runs from wheel to wheel.
		Assert.Equal(new[] { 0.05f, 0.05f }, new[] { line.startWidth, line.endWidth });
		Assert.Equal(new[] { -1f, 1f }, new[] { line.positions[0].x, line.positions[1].x });
		wheels[1].position = new Vector3(2, 1, 0);
		Engine.Frame(0.02f);
		Assert.Equal(new[] { 2f, 1f }, new[] { line.positions[1].x, line.positions[1].y });
		// Once broken, the line is hidden and stops following: its end stays at x 2 after the
		// wheel moves to 3.
		axle.BreakAxel();
		wheels[1].position = new Vector3(3, 0, 0);
		Engine.Frame(0.02f);
		Assert.False(line.enabled);
		Assert.Equal(2f, line.positions[1].x);
	}

	[Fact]
	public void ChassisStaysInItsPlaneUntilWipeout()
	{
		Chassis chassis = Add<Chassis>("Chassis");
		chassis.gameObject.AddComponent<Rigidbody>();
		Engine.Frame(0.02f);
		// Until a wipeout the chassis cannot move in z; TriggerWipeout lifts all constraints.
		Assert.Equal(RigidbodyConstraints.FreezePositionZ, chassis.rigidbody.constraints);
		chassis.SendMessage("TriggerWipeout");
		Assert.Equal(RigidbodyConstraints.None, chassis.rigidbody.constraints);
	}

	[Fact]
	public void FallingTruckDarkensTheScreen()
	{
		Darkness dark = Add<Darkness>("Darkness", Obj("@Ui"));
		dark.gameObject.AddComponent<Renderer>();
		DarknessTrigger abyss = Add<DarknessTrigger>("Abyss");
		Collider box = abyss.gameObject.AddComponent<Collider>();
		box.isTrigger = true;
		// The 4-unit trigger box centred at the origin spans -2 to 2 on each axis. The truck is
		// therefore outside at y 5, 0.1 inside at 1.9 and at the centre at 0.
		box.size = new Vector3(4, 4, 4);
		CarSounds truck = Truck();
		truck.collider.size = new Vector3(0.1f, 0.1f, 0.1f);
		truck.transform.position = new Vector3(0, 5, 0);
		// The rock is not on the truck layer and sits inside the box during the first run, yet the
		// screen does not darken, so only the truck sets it off.
		Rigidbody rock = Add<Rigidbody>("Rock", null, 0, 1.9f);
		rock.gameObject.AddComponent<Collider>();
		Run(0.1f);
		Assert.False(dark.renderer.enabled);
		truck.transform.position = new Vector3(0, 1.9f, 0);
		Run(0.1f);
		Assert.True(dark.renderer.enabled);
		// Just inside the box, the darkness shows at alpha 0.05; at the centre it reaches 1, and
		// only then is the abyss pref set.
		Assert.Equal(0.05f, dark.renderer.material.GetColor("_Color").a, 3);
		Assert.False(PlayerPrefs.HasKey("abyss"));
		truck.transform.position = Vector3.zero;
		Run(0.1f);
		Assert.Equal(1f, dark.renderer.material.GetColor("_Color").a);
		Assert.Equal(1, Pref("abyss"));
	}

	[Fact]
	public void DarknessTriggerWithoutDarknessDisablesItself()
	{
		DarknessTrigger abyss = Add<DarknessTrigger>("Abyss");
		// With no Darkness object in the scene, the trigger turns itself off on its first frame.
		Engine.Frame(0.02f);
		Assert.False(abyss.enabled);
	}

	[Fact]
	public void BalloonRisesOnlyWhileVisible()
	{
		Add<Camera>("Camera").orthographicSize = 5;
		Balloon balloon = Add<Balloon>("Balloon");
		balloon.gameObject.AddComponent<Renderer>();
		// In view of a camera of size 5, the balloon rises 0.2 to 0.3 in a second. Moved to x 100
		// it stops, and back at the origin it rises again.
		Run(1);
		Assert.InRange(balloon.transform.position.y, 0.2f, 0.3f);
		balloon.transform.position = new Vector3(100, 0, 0);
		Engine.Frame(0.02f);
		float y = balloon.transform.position.y;
		Run(1);
		Assert.Equal(y, balloon.transform.position.y);
		balloon.transform.position = Vector3.zero;
		Run(1);
		Assert.InRange(balloon.transform.position.y, 0.2f, 0.3f);
	}
}
