// Stand-in for the Unity engine: the Android JNI bridge (no Java here: calls are printed and answer defaults) and the on-screen keyboard types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct jvalue
	{
		public IntPtr l;
	}

	public sealed class AndroidJNI
	{
		static int s_NextHandle = 1;
		static readonly Dictionary<IntPtr, string> s_Classes = new Dictionary<IntPtr, string>();
		static readonly Dictionary<IntPtr, KeyValuePair<string, string>> s_Methods = new Dictionary<IntPtr, KeyValuePair<string, string>>();
		static readonly Dictionary<IntPtr, string> s_Strings = new Dictionary<IntPtr, string>();
		internal static readonly Dictionary<string, Action<jvalue[]>> s_StaticMethods = new Dictionary<string, Action<jvalue[]>>();

		static IntPtr Handle() { return new IntPtr(s_NextHandle++); }

		/// <summary>
		/// Any name, even an unknown one, gets a nonzero handle here, while JNI FindClass gives
		/// zero for a class it cannot find.
		/// </summary>
		public static IntPtr FindClass(string name)
		{
			IntPtr h = Handle();
			s_Classes[h] = name == null ? "" : name.Replace('/', '.');
			return h;
		}

		public static IntPtr NewStringUTF(string bytes)
		{
			IntPtr h = Handle();
			s_Strings[h] = bytes;
			return h;
		}

		public static string GetStringUTFChars(IntPtr str)
		{
			string s;
			return s_Strings.TryGetValue(str, out s) ? s : null;
		}

		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
		{
			string cls;
			s_Classes.TryGetValue(clazz, out cls);
			// The signature is ignored and every lookup succeeds with a fresh handle, unlike JNI,
			// which gives zero for a method it cannot find.
			IntPtr h = Handle();
			s_Methods[h] = new KeyValuePair<string, string>(cls ?? "", name);
			return h;
		}

		// a Java method that the host registered (EngineHost.RegisterJavaStaticMethod) gets the call; any other is printed
		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
		{
			KeyValuePair<string, string> m;
			if (!s_Methods.TryGetValue(methodID, out m))
			{
				Console.Out.WriteLine("AndroidJNI.CallStaticVoidMethod: unknown method");
				return;
			}
			Action<jvalue[]> handler;
			if (s_StaticMethods.TryGetValue(m.Key + "." + m.Value, out handler))
			{
				handler(args ?? new jvalue[0]);
				return;
			}
			Console.Out.WriteLine("AndroidJNI.CallStaticVoidMethod: " + m.Key + "." + m.Value);
		}
	}

	public enum TouchScreenKeyboardType
	{
	}
}
