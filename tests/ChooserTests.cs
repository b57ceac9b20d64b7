using UnityEngine;
using Xunit;

public class OptionsAndChooserTests : Scene
{
	public OptionsAndChooserTests()
	{
		BuildMenu();
	}

	[Fact]
	public void SoundsOptionSilencesTheTruck()
	{
		CarSounds truck = Truck();
		Run(1.1f);
		options.SendMessage("ToggleSounds");
		Assert.False(GameOptions.sounds);
		CarSounds.PlayImpact(1f);
		CarSounds.PlayCrash();
		Engine.Frame(0.02f);
		Assert.Equal(0f, truck.audio.volume);
		Assert.Null(OneShot(truck));

		options.SendMessage("ToggleSounds");
		Assert.True(GameOptions.sounds);
		Run(1.1f);
		CarSounds.PlayCrash();
		Assert.Equal(0.75f, truck.audio.volume);
		Assert.Equal("crash", OneShot(truck).clip.name);
	}

	[Fact]
	public void OnlineOptionSwitchesAndSignsIn()
	{
		// A missing key reads as on, since GetIntProperty defaults to 1.
		Assert.Equal(1, GameOptions.GetIntProperty("online"));
		options.SendMessage("ToggleOnline");
		Assert.Equal(0, Pref("online"));
		Run(0.3f);
		Assert.False(GameCenterBinding.isPlayerAuthenticated());
		options.SendMessage("ToggleOnline");
		Assert.Equal(1, Pref("online"));
		Run(0.3f);
		Assert.True(GameCenterBinding.isPlayerAuthenticated());
	}

	void Slide(string message)
	{
		chooser.SendMessage(message);
		// Half a second lets a slide finish, as the first chooser test shows after 0.1 + 0.4 s.
		Run(0.5f);
	}

	[Fact]
	public void ChooserSlidesThroughTruckZeroAndThePackPlaceholders()
	{
		Send("EventLoc1", "ChooseTruck");
		Assert.Equal("tStateChooseTruck", Shown());
		Assert.Equal(0f, chooser.truckRoot.position.x);
		chooser.SendMessage("SelectNextTruck");
		Run(0.1f);
		Assert.InRange(chooser.truckRoot.position.x, -6f, -4f);
		Run(0.4f);
		Assert.Equal(0f, chooser.truckPack1.position.x);
		Assert.False(chooser.enabled);
		Assert.Equal(0, TruckPaintSelector.GetSelected());
		Slide("SelectNextTruck");
		Slide("SelectNextTruck");
		Assert.Equal(0f, chooser.truckPack3.position.x);
		Slide("SelectNextTruck");
		Assert.Equal(0f, chooser.truckRoot.position.x);
		Slide("SelectPrevTruck");
		Assert.Equal(0f, chooser.truckPack3.position.x);
		Send("ExitChooseTruck");
		Assert.Equal("tStateEventSelect", Shown());
	}

	[Fact]
	public void ALockedTruckIsNeverSelected()
	{
		// ChooseDirect checks no lock, so a locked truck can be stored and painted until the
		// chooser opens.
		TruckPaintSelector.ChooseDirect(7);
		Assert.Equal("paint7", chooser.truckRoot.renderer.material.name);
		Send("ChooseTruck");
		Assert.Equal(0, TruckPaintSelector.GetSelected());
		Assert.Equal("paint0", chooser.truckRoot.renderer.material.name);
		Send("SelectNextTruck");
		// Next from 0 tries 1 to 15, all locked here, and wraps back to 0; Prev tries 15 down to 1
		// and also ends on 0.
		Assert.Equal(0, TruckPaintSelector.GetSelected());
		Send("SelectPrevTruck");
		Assert.Equal(0, TruckPaintSelector.GetSelected());
	}

	[Fact]
	public void UnpaidPurchaseLeavesThePackLocked()
	{
		Send("ChooseTruck");
		chooser.SendMessage("BuyTruckPack1");
		chooser.SendMessage("BuyTruckPack2");
		// The second request, made before the first one is answered, leaves the first product as
		// the one asked.
		Assert.Equal("epictruck.truckpack1", StoreKitBinding.productAsked);
		Assert.Equal(1, StoreKitBinding.quantityAsked);
		Engine.Frame(0.02f);
		chooser.SendMessage("BuyTruckPack2");
		Assert.Equal("epictruck.truckpack2", StoreKitBinding.productAsked);
		Engine.Frame(0.02f);
		Assert.False(PlayerPrefs.HasKey("Abased"));
		Slide("SelectNextTruck");
		Assert.Equal(0f, chooser.truckPack1.position.x);
	}

	[Fact]
	public void PaidPurchaseUnlocksThePacksFiveTrucks()
	{
		Send("EventLoc1", "ChooseTruck");
		// Only purchases made after this call are answered paid.
		StoreKitBinding.AnswerPaidInTest();
		chooser.SendMessage("BuyTruckPack1");
		Send("ExitChooseTruck");
		Engine.Frame(0.02f);
		Assert.True(PlayerPrefs.HasKey("Abased"));
		Assert.Equal("tStateChooseTruck", Shown());
		for (int truck = 1; truck <= 5; truck++)
		{
			Slide("SelectNextTruck");
			Assert.Equal(truck, TruckPaintSelector.GetSelected());
			Assert.Equal("paint" + truck, chooser.truckRoot.renderer.material.name);
		}
		Slide("SelectNextTruck");
		Assert.Equal(0f, chooser.truckPack2.position.x);
		Assert.Equal(5, TruckPaintSelector.GetSelected());
		Send("SelectNextTruck");
		Assert.Equal(0, TruckPaintSelector.GetSelected());
		Send("SelectNextTruck");
		Assert.Equal(1, TruckPaintSelector.GetSelected());
		// From 1, Prev goes to 0, then to (0 - 1 + 16) % 16 = 15, stepping down past the locked
		// trucks to 5.
		Send("SelectPrevTruck", "SelectPrevTruck");
		Assert.Equal(5, TruckPaintSelector.GetSelected());
	}
}
