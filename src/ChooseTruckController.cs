/*
 * Runs a carousel for picking a truck and buying truck packs. CheckTruckPacks compares stored
 * purchase values with per-device codes and rebuilds unlockedTrucks, whose entries are truck
 * numbers or, for unbought packs, the markers 10000-10002. OnStateSet puts the carousel on the
 * selected truck; the select methods then start a slide that Update runs out to one side, steps
 * and wraps the index, and slides the new entry in from the other side. Buy methods start a store
 * purchase; every store callback returns to idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChooseTruckController : MonoBehaviour
{
	const int STATE_IDLE = 1;
	const int STATE_MOVINGTORIGHT = 2;
	const int STATE_MOVINGTOLEFT = 3;
	const int STATE_SHOWINGFROMLEFT = 4;
	const int STATE_SHOWINGFROMRIGHT = 5;
	const int STATE_WAITINGFORSTORE = 6;

	int state = STATE_IDLE;
	public Transform leftPos;
	public Transform centerPos;
	public Transform rightPos;


	public Transform truckPack1;
	public Transform truckPack2;
	public Transform truckPack3;
	public Transform truckRoot;


	Transform moveObject;

	/// <summary>
	/// Lerp units per second, so each half of a slide takes 0.2 s.
	/// </summary>
	float speed = 5;

	float lerpPosition;
	/// <summary>
	/// Expected stored value per pack: the hash of the device identifier joined with a fixed
	/// suffix.
	/// </summary>
	int[] truckPackCode = new int[]{ -1, -1, -1 };

	/// <summary>
	/// Keys run 0 to Count-1 in insertion order, so it acts as a list indexed by carousel position.
	/// </summary>
	SortedDictionary<int, int> unlockedTrucks;
	bool[] truckPacks = new bool[3];

	public Transform purchasedNotifierNode;

	int index;

	// Use this for initialization
	void Start () 
	{
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		StoreKitManager.purchaseCancelled += purchaseCancelled;
		StoreKitManager.purchaseFailed += purchaseFailed;

		truckPackCode[0] = (SystemInfo.deviceUniqueIdentifier + "518912gasdf").GetHashCode();
		truckPackCode[1] = (SystemInfo.deviceUniqueIdentifier + "23hgf").GetHashCode();
		truckPackCode[2] = (SystemInfo.deviceUniqueIdentifier + "cam0").GetHashCode();
	}

	void UnlockTruckPacks(bool tp1, bool tp2, bool tp3)
	{
		unlockedTrucks = new SortedDictionary<int, int>();
		// Using Count as the key numbers entries in the order added, with truck 0 always first;
		// e.g. only pack 1 bought gives trucks 0-5 at keys 0-5, 10001 at 6 and 10002 at 7.
		unlockedTrucks.Add(unlockedTrucks.Count, 0);

		if (tp1)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 1);
			unlockedTrucks.Add(unlockedTrucks.Count, 2);
			unlockedTrucks.Add(unlockedTrucks.Count, 3);
			unlockedTrucks.Add(unlockedTrucks.Count, 4);
			unlockedTrucks.Add(unlockedTrucks.Count, 5);
		}
		if (tp2)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 6);
			unlockedTrucks.Add(unlockedTrucks.Count, 7);
			unlockedTrucks.Add(unlockedTrucks.Count, 8);
			unlockedTrucks.Add(unlockedTrucks.Count, 9);
			unlockedTrucks.Add(unlockedTrucks.Count, 10);
		}
		if (tp3)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 11);
			unlockedTrucks.Add(unlockedTrucks.Count, 12);
			unlockedTrucks.Add(unlockedTrucks.Count, 13);
			unlockedTrucks.Add(unlockedTrucks.Count, 14);
			unlockedTrucks.Add(unlockedTrucks.Count, 15);
		}

		// Markers for unbought packs follow all owned trucks, in pack order.
		if (!tp1)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 10000);	// careful with this value, used by callers, too
		}
		if (!tp2)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 10001);
		}
		if (!tp3)
		{
			unlockedTrucks.Add(unlockedTrucks.Count, 10002);
		}
	}
	
	void ConfirmPurchaseTruckPack1()
	{	// Hash of device ID for truckpack1
		// Matches truckPackCode[0], which CheckTruckPacks tests, so the pack counts as bought on
		// this device from then on.
		PlayerPrefs.SetInt("Abased", truckPackCode[0]);
		if (purchasedNotifierNode != null)
		{
			purchasedNotifierNode.SendMessage("TruckPackPurchased", SendMessageOptions.DontRequireReceiver);
		}
	}

	void ConfirmPurchaseTruckPack2()
	{	// Hash of device ID for truckpack2
		PlayerPrefs.SetInt("Transmit", truckPackCode[1]);
		if (purchasedNotifierNode != null)
		{
			purchasedNotifierNode.SendMessage("TruckPackPurchased", SendMessageOptions.DontRequireReceiver);
		}
	}

	void ConfirmPurchaseTruckPack3()
	{	// Hash of device ID for truckpack3
		PlayerPrefs.SetInt("Warbly", truckPackCode[2]);
		if (purchasedNotifierNode != null)
		{
			purchasedNotifierNode.SendMessage("TruckPackPurchased", SendMessageOptions.DontRequireReceiver);
		}
	}

	void purchaseFailed(string error)
	{
		Debug.Log("purchase failed with error: " + error);
		// Any store outcome returns to idle, so buy and select calls are accepted again.
		state = STATE_IDLE;
	}

	void purchaseCancelled(string error)
	{
		Debug.Log("purchase cancelled with error: " + error);
		state = STATE_IDLE;
	}

	void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
		Debug.Log("purchased product: " + productIdentifier + ", quantity: " + quantity);
		// Unknown product identifiers unlock nothing but still return to idle.
		if (productIdentifier == "epictruck.truckpack1")
		{
			ConfirmPurchaseTruckPack1();
		}
		else if (productIdentifier == "epictruck.truckpack2")
		{
			ConfirmPurchaseTruckPack2();
		}
		else if (productIdentifier == "epictruck.truckpack3")
		{
			ConfirmPurchaseTruckPack3();
		}
		state = STATE_IDLE;
	}

	void OnDestroy()
	{
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
		StoreKitManager.purchaseCancelled -= purchaseCancelled;
		StoreKitManager.purchaseFailed -= purchaseFailed;
	}

	void BuyTruckPack1()
	{
		if (state == STATE_IDLE)
		{
			// The waiting state blocks further purchases and carousel moves until a store callback
			// arrives.
			state = STATE_WAITINGFORSTORE;
			StoreKitBinding.purchaseProduct("epictruck.truckpack1", 1);
		}
	}

	void BuyTruckPack2()
	{
		if (state == STATE_IDLE)
		{
			state = STATE_WAITINGFORSTORE;
			StoreKitBinding.purchaseProduct("epictruck.truckpack2", 1);
		}
	}

	void BuyTruckPack3()
	{
		if (state == STATE_IDLE)
		{
			state = STATE_WAITINGFORSTORE;
			StoreKitBinding.purchaseProduct("epictruck.truckpack3", 1);
		}
	}

	void SelectPrevTruck()
	{
		if (state == STATE_IDLE)
		{
			// Previous truck: the current entry leaves to the right and the new one enters from
			// the left.
			state = STATE_MOVINGTORIGHT;
			lerpPosition = 0;
			enabled = true;
		}
	}

	void SelectNextTruck()
	{
		if (state == STATE_IDLE)
		{
			state = STATE_MOVINGTOLEFT;
			lerpPosition = 0;
			enabled = true;
		}
	}


	void CheckTruckPacks()
	{
		// Missing keys read 0, so a pack is owned only when the stored value equals its device
		// code.
		truckPacks[0] = PlayerPrefs.GetInt("Abased", 0) == truckPackCode[0];
		truckPacks[1] = PlayerPrefs.GetInt("Transmit", 0) == truckPackCode[1];
		truckPacks[2] = PlayerPrefs.GetInt("Warbly", 0) == truckPackCode[2];

		UnlockTruckPacks(truckPacks[0], truckPacks[1], truckPacks[2]);
	}

	public bool IsTruckUnlocked(int truck)
	{
		// Rebuilds the list from PlayerPrefs on every call, so a purchase just made is reflected.
		CheckTruckPacks();
		return unlockedTrucks.ContainsValue(truck);
	}

	void OnStateSet()
	{
		// Parks all pack objects at the left position so only the chosen entry sits in the centre.
		truckPack1.position = leftPos.position;
		truckPack2.position = leftPos.position;
		truckPack3.position = leftPos.position;

		CheckTruckPacks();


		// choose currently selected truck
		int curTruckChoice = TruckPaintSelector.GetSelected();
		// If the loop ends without a match, scroller equals Count.
		int scroller;
		for (scroller=0; scroller<unlockedTrucks.Count; scroller++)
		{
			if (unlockedTrucks[scroller] == curTruckChoice)
			{
				break;
			}
		}
		if (scroller == unlockedTrucks.Count)
		{	// did not find truck, the truckpacks are probably not unlocked anymore
			scroller = 0;
		}
		index = scroller;
		updateIndex();

		state = STATE_IDLE;
		// updateIndex sets moveObject just before, so it must run first.
		moveObject.transform.position = centerPos.transform.position;
	}

	void updateIndex()
	{
		// Values under 10000 are trucks: the selection changes at once and truckRoot slides;
		// markers slide the matching pack object instead.
		if (unlockedTrucks[index] < 10000)
		{
			TruckPaintSelector.ChooseDirect(unlockedTrucks[index]);
			moveObject = truckRoot;
		}
		else if (unlockedTrucks[index] == 10000)
		{
			moveObject = truckPack1;
		}
		else if (unlockedTrucks[index] == 10001)
		{
			moveObject = truckPack2;
		}
		else if (unlockedTrucks[index] == 10002)
		{
			moveObject = truckPack3;
		}
	}

	void Update()
	{
		if (state == STATE_MOVINGTOLEFT)
		{
			lerpPosition += (Time.deltaTime * speed);
			if (lerpPosition > 1f)
			{
				// Past the end: step the index with wrap-around, e.g. Count-1 to 0, and switch
				// moveObject to the new entry.
				lerpPosition = 1f;

				state = STATE_SHOWINGFROMRIGHT;

				index++;
				if (index >= unlockedTrucks.Count)
				{
					index = 0;
				}
				updateIndex();
			}
			moveObject.transform.position = Vector3.Lerp(centerPos.transform.position, leftPos.transform.position, lerpPosition);

			if (state == STATE_SHOWINGFROMRIGHT)
			{
				// Reset after positioning so the incoming slide starts from its side.
				lerpPosition = 0;
			}
		}
		else if (state == STATE_MOVINGTORIGHT)
		{
			lerpPosition += (Time.deltaTime * speed);
			if (lerpPosition > 1f)
			{
				lerpPosition = 1f;
				state = STATE_SHOWINGFROMLEFT;

				index--;
				if (index < 0)
				{
					// Stepping back from 0 wraps to the last entry, a pack marker whenever any
					// pack is unbought.
					index = unlockedTrucks.Count-1;
				}
				updateIndex();
			}
			moveObject.transform.position = Vector3.Lerp(centerPos.transform.position, rightPos.transform.position, lerpPosition);

			if (state == STATE_SHOWINGFROMLEFT)
			{
				lerpPosition = 0;
			}
		}
		else if (state == STATE_SHOWINGFROMLEFT)
		{
			lerpPosition += (Time.deltaTime * speed);
			if (lerpPosition > 1f)
			{
				lerpPosition = 1f;
				state = STATE_IDLE;
			}
			moveObject.transform.position = Vector3.Lerp(leftPos.transform.position, centerPos.transform.position, lerpPosition);
		}
		else if (state == STATE_SHOWINGFROMRIGHT)
		{
			lerpPosition += (Time.deltaTime * speed);
			if (lerpPosition > 1f)
			{
				lerpPosition = 1f;
				state = STATE_IDLE;
				enabled = false;
			}
			moveObject.transform.position = Vector3.Lerp(rightPos.transform.position, centerPos.transform.position, lerpPosition);
		}
	}
}
