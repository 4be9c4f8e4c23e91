// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user is never signed in; Authenticate calls back false on the next frame and ids stay empty.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public class Local : ISocialPlatform
	{
		readonly ILocalUser user = new SignedOutUser();
		public ILocalUser localUser { get { return user; } }
	}

	internal sealed class SignedOutUser : ILocalUser
	{
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool authenticated { get { return false; } }
		public void Authenticate(Action<bool> callback) { Authenticate((ok, error) => callback?.Invoke(ok)); }
		public void Authenticate(Action<bool, string> callback) { Engine.Invoke(0, () => callback?.Invoke(false, "Sign-in is not available")); }
	}
}
