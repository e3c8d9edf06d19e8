using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps static state (Core.instance, Futile, tweens, Settings, PlayerPrefs): one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh install: empty PlayerPrefs in a file of its own, no native calls
/// yet, a seeded Random. The game is started and driven through the player (stubs/Player).
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string prefsFile = Path.Combine (Path.GetTempPath (), "game-tests-prefs.txt");

	protected GameTest ()
	{
		Environment.SetEnvironmentVariable ("PLAYERPREFS_FILE", prefsFile);
		PlayerLoop.Quit ();
		PlayerPrefs.DeleteAll ();
		AndroidJavaClass.calls.Clear ();
		Settings.span = 60;
		UnityEngine.Random.InitState (1);
	}

	public void Dispose ()
	{
		PlayerLoop.Quit ();
	}

	protected static void Do (params string[] commands)
	{
		foreach (string command in commands)
			Player.Command (command);
	}

	protected static void Restart ()
	{
		PlayerLoop.Quit ();
		Player.Start ();
	}

	/// <summary>
	/// Starts the game and opens a saved board (16 cells, row by row from the bottom, then the
	/// preview), as a resumed game does.
	/// </summary>
	protected static void OpenBoard (params int[] archive)
	{
		Restart ();
		Functions.SaveData ("archive", Json.Serialize (archive));
		Do ("tap 0 -48", "wait 1");
	}

	protected static int[] Archive ()
	{
		return ((List<object>)Json.Deserialize (Functions.LoadData ("archive"))).Select (Convert.ToInt32).ToArray ();
	}

	protected static Game game {
		get { return Core.instance.currentLayer as Game; }
	}

	protected static IEnumerable<FNode> Nodes (FNode node)
	{
		yield return node;
		FContainer container = node as FContainer;
		for (int i = 0; container != null && i < container.GetChildCount (); i++) {
			foreach (FNode child in Nodes (container.GetChildAt (i)))
				yield return child;
		}
	}

	protected static List<T> All<T> (FNode root = null)
	{
		return Nodes (root ?? Futile.stage).OfType<T> ().ToList ();
	}

	/// <summary>
	/// The top bar's labels: the best score, then the steps.
	/// </summary>
	protected static string StepLabel ()
	{
		return All<HLabel> (game.menu) [1].text;
	}
}
