// Stand-in for the AAds Android ads plugin (Tapjoy offer wall and points, PlayHaven): no ad or wall is
// ever shown; Tapjoy points stay 0 unless a test sets them with Tapjoy.SetPointsForTest, and the points
// reach the game as the device's do, by a message to the object named at Tapjoy.Init.
using System;
using UnityEngine;

public static class AAds
{
	public static void Init(string key)
	{
		Console.WriteLine("[AAds] Init");
	}

	public static class Tapjoy
	{
		private static string s_ObjectName;
		private static int s_Points;

		public static void Init(string objectName, string bannerSize)
		{
			s_ObjectName = objectName;
			Console.WriteLine("[AAds] Tapjoy.Init (" + objectName + ", " + bannerSize + ")");
		}

		/// <summary>
		/// Earned points are sent to onTapjoyPointsReceived on the object named at Init; none, no message.
		/// </summary>
		public static void GetPoints()
		{
			if (s_Points <= 0 || s_ObjectName == null)
			{
				return;
			}
			GameObject target = GameObject.Find(s_ObjectName);
			if (target != null)
			{
				target.SendMessage("onTapjoyPointsReceived", s_Points.ToString());
			}
		}

		public static void ClearPoints()
		{
			s_Points = 0;
		}

		/// <summary>
		/// The offer wall is not shown here.
		/// </summary>
		public static void Launch(bool showBanner)
		{
			Console.WriteLine("[AAds] Tapjoy offer wall requested: not shown");
		}

		/// <summary>
		/// For tests: the points the Tapjoy server holds for the player.
		/// </summary>
		public static void SetPointsForTest(int points)
		{
			s_Points = points;
		}
	}

	public static class PlayHaven
	{
		public static void Init(string objectName)
		{
			Console.WriteLine("[AAds] PlayHaven.Init (" + objectName + ")");
		}

		public static void ReportResolution(string productId, int quantity, string resolution)
		{
			Console.WriteLine("[AAds] PlayHaven resolution " + productId + " x" + quantity + ": " + resolution);
		}
	}
}
