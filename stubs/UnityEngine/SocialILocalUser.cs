// Stand-in for the Unity engine: ILocalUser, the signed-in player of the social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}
