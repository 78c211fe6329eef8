// Stand-in for the PlayHaven SDK: the request calls (content for a placement, the resolution of an
// offered purchase, in-app purchase tracking). No content is ever shown; every request is printed and
// recorded in Requests.
using System;
using System.Collections.Generic;

namespace PlayHaven
{
	public static class PlayHavenManager
	{
		private static int s_NextRequestId = 1;

		public static readonly List<string> Requests = new List<string>();

		private static int Record(string request)
		{
			Requests.Add(request);
			Console.WriteLine("[PlayHaven] " + request);
			return s_NextRequestId++;
		}

		/// <summary>
		/// Asks for the content of a placement; there is none to show.
		/// </summary>
		public static int ContentRequest(string placement)
		{
			return Record("content " + placement + ": no content");
		}

		public static int ProductPurchaseResolutionRequest(PurchaseResolution resolution)
		{
			return Record("purchase resolution " + resolution);
		}

		public static int SendIAPTrackingRequest(string productId, int quantity, PurchaseResolution resolution)
		{
			return Record("iap tracking " + productId + " x" + quantity + " " + resolution);
		}
	}
}
