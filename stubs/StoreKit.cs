// Stand-in for the StoreKit plug-in (billing, not rebuilt): it keeps what was asked for and answers
// on the next frame, unpaid (purchaseCancelled). Only a test's own call of AnswerPaidInTest makes it
// answer paid (purchaseSuccessful with the product id); that call is internal, so only the tests can reach it.
using System;
using UnityEngine;

public static class StoreKitManager
{
	public static event Action<string, string, int> purchaseSuccessful;
	public static event Action<string> purchaseCancelled;
#pragma warning disable 0067 // the stand-in answers unpaid by cancelling
	public static event Action<string> purchaseFailed;
#pragma warning restore 0067

	internal static void Answer(string productIdentifier, int quantity, bool paid)
	{
		if (paid && purchaseSuccessful != null)
		{
			purchaseSuccessful(productIdentifier, string.Empty, quantity);
		}
		else if (!paid && purchaseCancelled != null)
		{
			purchaseCancelled("not paid");
		}
	}
}

public static class StoreKitBinding
{
	static bool answerPaid;
	public static string productAsked;
	public static int quantityAsked;

	internal static void AnswerPaidInTest() { answerPaid = true; }

	internal static void Reset()
	{
		answerPaid = false;
		productAsked = null;
		quantityAsked = 0;
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		productAsked = productIdentifier;
		quantityAsked = quantity;
		bool paid = answerPaid;
		Engine.nextFrame.Add(() => StoreKitManager.Answer(productIdentifier, quantity, paid));
	}
}
