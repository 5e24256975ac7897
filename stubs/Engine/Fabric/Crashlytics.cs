// Stand-in for Fabric Crashlytics: calls are logged.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void SetUserIdentifier(string identifier)
		{
			Debug.Log("Crashlytics.SetUserIdentifier " + identifier);
		}
	}
}
