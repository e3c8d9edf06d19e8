using System;
using UnityEngine;

/// <summary>
/// Runs an action once, after some seconds of game time.
/// </summary>
public class HDelay
{
	public static HDelay instance = new HDelay ();

	public void Execute (float seconds, Action action)
	{
		Go.to (this, seconds, new GoTweenConfig ().onComplete (obj => action ()));
	}
}
