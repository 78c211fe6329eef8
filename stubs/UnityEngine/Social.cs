// Stand-in for the Unity engine: Social, the Game Center / social platform sign-in. Whether sign-in
// succeeds is the AuthenticationSucceeds setting (false when the environment variable ZENMETOR_GAMECENTER
// is "refuse"); reported achievement progress and scores are kept and printed (reports fail while the user
// is not signed in); the platform's screens are only printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly SocialLocalUser s_LocalUser = new SocialLocalUser();

		/// <summary>
		/// Whether the platform accepts the player's sign-in.
		/// </summary>
		public static bool AuthenticationSucceeds { get; set; } = Environment.GetEnvironmentVariable("ZENMETOR_GAMECENTER") != "refuse";

		/// <summary>
		/// Achievement id to the last progress reported (0 to 100).
		/// </summary>
		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		/// <summary>
		/// Leaderboard id to the last score reported.
		/// </summary>
		public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();

		public static ILocalUser localUser
		{
			get { return s_LocalUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = s_LocalUser.authenticated;
			if (ok)
			{
				ReportedProgress[achievementID] = progress;
			}
			Console.Out.WriteLine("Social: achievement " + achievementID + " " + Math.Round(progress, 2) + "% " + (ok ? "reported" : "refused (not signed in)"));
			if (callback != null) callback(ok);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = s_LocalUser.authenticated;
			if (ok)
			{
				ReportedScores[board] = score;
			}
			Console.Out.WriteLine("Social: score " + score + " on " + board + " " + (ok ? "reported" : "refused (not signed in)"));
			if (callback != null) callback(ok);
		}

		public static void ShowAchievementsUI()
		{
			Console.Out.WriteLine("Social: achievements screen (" + ReportedProgress.Count + " reported)");
		}

		public static void ShowLeaderboardUI()
		{
			Console.Out.WriteLine("Social: leaderboards screen (" + ReportedScores.Count + " reported)");
		}

		/// <summary>
		/// Signs the player out and forgets every report.
		/// </summary>
		public static void Reset()
		{
			s_LocalUser.authenticated = false;
			ReportedProgress.Clear();
			ReportedScores.Clear();
		}
	}
}
