// Stand-in for the device's store billing: Google Play in-app billing behind the AInAppPurchase plugin,
// and the pay commands of the Android launcher (com.zenmetor.plugins.AUnityInstaller.UnityLauncher)
// behind CGlucnIAPInterface's JNI calls. The store lists the products it is asked about and answers
// every purchase unpaid: cancelled (the player pays nothing), or failed when the product is not listed
// or already owned. Only a test's own call, ApproveNextPurchaseForTest, makes a purchase answer paid.
// Answers wait in a queue until the plugin's listener takes them on a later frame, as the device's do.
using System;
using System.Collections.Generic;

public static class BillingStandIn
{
	public enum Outcome
	{
		Paid,
		Cancelled,
		Failed
	}

	/// <summary>
	/// A paid purchase the player owns until the game consumes it.
	/// </summary>
	public class Purchase
	{
		public string sku;
		public string orderId;
		public string developerPayload;
	}

	public class Answer
	{
		public string sku;
		public Outcome outcome;
		public Purchase purchase;
	}

	private static readonly List<string> s_Listed = new List<string>();
	private static readonly List<Purchase> s_Owned = new List<Purchase>();
	private static readonly List<string> s_ApprovedForTest = new List<string>();
	private static readonly Queue<Answer> s_Answers = new Queue<Answer>();
	private static int s_NextOrder = 1;

	/// <summary>
	/// The store lists the products asked about; returns every product it lists.
	/// </summary>
	public static IList<string> QueryProducts(IList<string> skus)
	{
		foreach (string sku in skus)
		{
			if (!s_Listed.Contains(sku))
			{
				s_Listed.Add(sku);
			}
		}
		Console.WriteLine("[Billing] " + s_Listed.Count + " products listed");
		return new List<string>(s_Listed);
	}

	/// <summary>
	/// Starts a purchase; its answer waits in the queue (see TryTakeAnswer).
	/// </summary>
	public static void Buy(string sku, string developerPayload)
	{
		Answer answer = new Answer { sku = sku };
		if (!s_Listed.Contains(sku) || s_Owned.Exists(p => p.sku == sku))
		{
			answer.outcome = Outcome.Failed;
		}
		else if (s_ApprovedForTest.Remove(sku))
		{
			answer.outcome = Outcome.Paid;
			answer.purchase = new Purchase { sku = sku, orderId = "order." + s_NextOrder++, developerPayload = developerPayload };
			s_Owned.Add(answer.purchase);
		}
		else
		{
			answer.outcome = Outcome.Cancelled;
		}
		Console.WriteLine("[Billing] purchase of " + sku + ": " + answer.outcome);
		s_Answers.Enqueue(answer);
	}

	public static bool PurchaseInProgress
	{
		get { return s_Answers.Count > 0; }
	}

	public static bool TryTakeAnswer(out Answer answer)
	{
		answer = s_Answers.Count > 0 ? s_Answers.Dequeue() : null;
		return answer != null;
	}

	/// <summary>
	/// The paid purchases not consumed yet.
	/// </summary>
	public static IList<Purchase> GetOwned()
	{
		return new List<Purchase>(s_Owned);
	}

	public static bool Consume(string orderId)
	{
		return s_Owned.RemoveAll(p => p.orderId == orderId) > 0;
	}

	/// <summary>
	/// The launcher's InCommand(command, argument) entry point that CGlucnIAPInterface calls through JNI.
	/// </summary>
	public static void InCommand(string command, string argument)
	{
		if (command == "BuyProduct")
		{
			Buy(argument, null);
		}
		else
		{
			Console.WriteLine("[Billing] launcher command " + command + "(" + argument + "): not available");
		}
	}

	/// <summary>
	/// The launcher's BuyDynamicProduct(productId, hc, sc) entry point; the amounts are the game's own.
	/// </summary>
	public static void BuyDynamicProduct(string sku, string hardCurrency, string softCurrency)
	{
		Buy(sku, null);
	}

	/// <summary>
	/// For tests only: the next purchase of this product answers paid.
	/// </summary>
	public static void ApproveNextPurchaseForTest(string sku)
	{
		s_ApprovedForTest.Add(sku);
	}

	/// <summary>
	/// Forgets listed products, owned purchases, approvals and waiting answers (tests call it between runs).
	/// </summary>
	public static void Reset()
	{
		s_Listed.Clear();
		s_Owned.Clear();
		s_ApprovedForTest.Clear();
		s_Answers.Clear();
	}
}
