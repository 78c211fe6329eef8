// Stand-in for the GWallet recommendation plugin: it has no recommendations. At Init it tells the host
// object, as the device does, that the billing recommendations are loaded.
using System;
using UnityEngine;

public static class GWalletHelper
{
	public class StoreItem
	{
		public string m_storeSkuCode;
	}

	public class Recommendation
	{
		public bool isSubscription;
		public StoreItem iap;
		public StoreItem sub;
	}

	public static Recommendation[] combined_recommendations = new Recommendation[0];

	public static void Init(GameObject host)
	{
		Log("Init");
		host.SendMessage("onGWalletBillingRecommendationsChanged");
	}

	public static bool IsIAPRecommendationAvailable()
	{
		foreach (Recommendation recommendation in combined_recommendations)
		{
			if (!recommendation.isSubscription)
			{
				return true;
			}
		}
		return false;
	}

	public static void Log(string text)
	{
		Console.WriteLine("[GWallet] " + text);
	}
}
