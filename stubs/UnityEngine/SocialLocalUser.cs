// Stand-in for the Unity engine: the local user of the Social stand-in; signing in succeeds when
// Social.AuthenticationSucceeds says so.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class SocialLocalUser : ILocalUser
	{
		public bool authenticated { get; internal set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = Social.AuthenticationSucceeds;
			Console.Out.WriteLine("Social: sign-in " + (authenticated ? "succeeded" : "failed"));
			if (callback != null) callback(authenticated);
		}
	}
}
