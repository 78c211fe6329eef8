// Stand-in for the AJavaTools Android bridge (build properties, game info, device info, native UI prompts
// and toasts, launch flags): the device's answers come from the settings below, the files path is a real
// folder on this machine, prompts and toasts are printed, and the answer to a prompt is given with
// UI.AnswerPrompt, which reaches the game the way the device's answer does.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AJavaTools
{
	private static string s_HostObjectName;

	/// <summary>
	/// Remembers the object that the native side talks back to.
	/// </summary>
	public static void Init(GameObject host)
	{
		s_HostObjectName = host.name;
		Print("Init (" + s_HostObjectName + ")");
	}

	private static void Print(string text)
	{
		Console.WriteLine("[AJavaTools] " + text);
	}

	public static class Properties
	{
		/// <summary>
		/// The store the package is built for ("google", "amazon", ...).
		/// </summary>
		public static string BuildType = "google";

		public static string BuildTag = "local";

		public static string GetBuildType()
		{
			return BuildType;
		}

		public static string GetBuildTag()
		{
			return BuildTag;
		}

		public static bool IsBuildGoogle()
		{
			return BuildType == "google";
		}
	}

	public static class GameInfo
	{
		public static string VersionName = "1.0.0";

		/// <summary>
		/// The app's private files folder: EngineHost.PersistentDataPath, created on demand.
		/// </summary>
		public static string GetFilesPath()
		{
			string path = EngineHost.PersistentDataPath;
			Directory.CreateDirectory(path);
			return path;
		}

		public static string GetVersionName()
		{
			return VersionName;
		}
	}

	public static class DeviceInfo
	{
		/// <summary>
		/// Language and country as the device gives them, e.g. "en_US".
		/// </summary>
		public static string Locale = System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_');

		public static string GetDeviceLocale()
		{
			return Locale;
		}

		public static void SetDeviceLocale(string language, string country)
		{
			Locale = string.IsNullOrEmpty(country) ? language : language + "_" + country;
			Print("device locale set to " + Locale);
		}
	}

	public static class Internet
	{
		/// <summary>
		/// The game's page in the store.
		/// </summary>
		public static string GameURL = "market://details?id=com.zenmetor.epicheroes";

		public static string GetGameURL()
		{
			return GameURL;
		}
	}

	public static class UI
	{
		private class Prompt
		{
			public string text;
			public string objectName;
			public string methodName;
		}

		private static Prompt s_Prompt;

		/// <summary>
		/// The app's string resources that the game reads by name.
		/// </summary>
		private static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>
		{
			{ "unpacking_text", "Unpacking game data. This happens only once, please wait..." },
			{ "info_text", "Info" },
			{ "you_will_also_receive_5_zenmetor_credits_ex", "You will also receive 5 Zenmetor Credits!" },
		};

		public static string AlertText { get; private set; }
		public static bool AlertShown { get; private set; }
		public static bool AlertDimBehind { get; private set; }
		public static bool AlertModeless { get; private set; }
		public static int AlertGravity { get; private set; }
		public static bool IndeterminateProgressShown { get; private set; }
		public static readonly List<string> Toasts = new List<string>();

		/// <summary>
		/// The text of the prompt waiting for an answer, or null.
		/// </summary>
		public static string PendingPrompt
		{
			get { return s_Prompt == null ? null : s_Prompt.text; }
		}

		/// <summary>
		/// Answers the pending prompt as the user would on the device. The notification prompt sends
		/// "-1" (yes) or "-2" (no) by method name to the object that asked; yes to the exit prompt quits.
		/// Returns false when no prompt is pending.
		/// </summary>
		public static bool AnswerPrompt(bool yes)
		{
			Prompt prompt = s_Prompt;
			if (prompt == null)
			{
				return false;
			}
			s_Prompt = null;
			Print("prompt answered " + (yes ? "yes" : "no") + ": " + prompt.text);
			if (prompt.methodName != null)
			{
				GameObject target = GameObject.Find(prompt.objectName);
				if (target != null)
				{
					target.SendMessage(prompt.methodName, yes ? "-1" : "-2");
				}
			}
			else if (yes)
			{
				UnityEngine.Application.Quit();
			}
			return true;
		}

		/// <summary>
		/// Empty strings show the device's default quit question.
		/// </summary>
		public static void ShowExitPrompt(string title, string message)
		{
			string text = string.IsNullOrEmpty(message) ? "Do you want to quit the game?" : message;
			if (!string.IsNullOrEmpty(title))
			{
				text = title + ": " + text;
			}
			s_Prompt = new Prompt { text = text };
			Print("prompt: " + text + " [yes/no]");
		}

		/// <summary>
		/// Asks whether to turn on notifications; the answer goes to methodName on the named object.
		/// </summary>
		public static void ShowNotificationPrompt(string objectName, string methodName)
		{
			s_Prompt = new Prompt { text = "Allow notifications from the game?", objectName = objectName, methodName = methodName };
			Print("prompt: " + s_Prompt.text + " [yes/no]");
		}

		public static void ShowToast(string text)
		{
			Toasts.Add(text);
			Print("toast: " + text);
		}

		public static void ShowAlert(string message, string title, string button)
		{
			AlertText = message;
			AlertShown = true;
			Print("alert: " + title + ": " + message + (string.IsNullOrEmpty(button) ? string.Empty : " [" + button + "]"));
		}

		public static void CancelAlert()
		{
			if (AlertShown)
			{
				Print("alert closed");
			}
			AlertShown = false;
		}

		public static void SetAlertDimBehind(bool dim)
		{
			AlertDimBehind = dim;
		}

		public static void SetAlertGravity(int gravity, int xOffset, int yOffset)
		{
			AlertGravity = gravity;
		}

		public static void SetAlertModeless(bool modeless)
		{
			AlertModeless = modeless;
		}

		public static string GetString(string name)
		{
			string text;
			return s_Strings.TryGetValue(name, out text) ? text : name;
		}

		public static void StartIndeterminateProgress(int gravity)
		{
			IndeterminateProgressShown = true;
			Print("progress spinner on");
		}

		public static void StopIndeterminateProgress()
		{
			if (IndeterminateProgressShown)
			{
				Print("progress spinner off");
			}
			IndeterminateProgressShown = false;
		}
	}

	public static class Util
	{
		private const string LaunchMarker = "launched_before";

		private static string s_CheckedPath;
		private static bool s_FirstLaunch;

		/// <summary>
		/// True through the whole first run of the app on this device (files folder): the first check
		/// of a run leaves a marker file for the runs after it.
		/// </summary>
		public static bool IsFirstLaunch()
		{
			string path = GameInfo.GetFilesPath();
			if (s_CheckedPath != path)
			{
				string marker = Path.Combine(path, LaunchMarker);
				s_FirstLaunch = !File.Exists(marker);
				if (s_FirstLaunch)
				{
					File.WriteAllText(marker, DateTime.UtcNow.ToString("o"));
				}
				s_CheckedPath = path;
			}
			return s_FirstLaunch;
		}

		public static void LogEventOBB()
		{
			Print("event OBB");
		}

		public static void LogEventDataRestored()
		{
			Print("event DataRestored");
		}
	}
}
