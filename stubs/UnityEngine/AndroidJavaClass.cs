// Stands in for the device's native side, the Java class that Functions_Native calls (ads, billing,
// share, review, leaderboard, offer walls, exit): each call is logged as "native: Name(args)" and
// kept in calls. It never calls back into the game, so a purchase stays unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		public static List<string> calls = new List<string> ();

		public AndroidJavaClass (string className)
		{
		}

		public void CallStatic (string methodName, params object[] args)
		{
			string call = methodName + "(" + string.Join (", ", args) + ")";
			calls.Add (call);
			Debug.Log ("native: " + call);
		}

		public void Dispose ()
		{
		}
	}
}
