using System;
using UnityEngine;

/// <summary>
/// The game's start, the behaviour the engine runs first, and the page on the stage.
/// </summary>
public class Core : MonoBehaviour
{
	public static Core instance;
	/// <summary>
	/// The page on the stage now; panels put their masks on it.
	/// </summary>
	public FContainer currentLayer;

	private void Awake ()
	{
		instance = this;
	}

	private void Start ()
	{
		gameObject.AddComponent<Futile> ().Init ();
		Futile.atlasManager.LoadAtlas ("Atlases/Game");

		// A first run seeds the steps; a value never saved loads as "0".
		if (!Functions.hasKey ("Step")) {
			Functions.SaveData ("Step", "100");
			Functions.SaveData ("Maxstep", "100");
		}
		// What the purchases saved, and the music setting of Setup: only 1 means on.
		Settings.Unlimited = Functions.hasKey ("Unlimited");
		if (Functions.hasKey ("Speedup")) {
			Settings.span = 30;
		}
		FSoundManager.isMuted = PlayerPrefs.GetInt ("Music") != 1;

		gameObject.AddComponent<WrapperHandler> ();
		Functions_Native.GCAuth ();
		Functions_Native.InitTracker ();
		Functions_Native.ClearBadgeNumber ();
		GoToPage (typeof(Intro), null);
	}

	/// <summary>
	/// Replaces the page on the stage with a new one of that type, made with args.
	/// </summary>
	public void GoToPage (Type pageType, object[] args)
	{
		if (currentLayer != null) {
			currentLayer.RemoveFromContainer ();
		}
		currentLayer = (FContainer)Activator.CreateInstance (pageType, args);
		Futile.stage.AddChild (currentLayer);
	}

	/// <summary>
	/// Outlines a rect for debugging, while Settings.debug is on.
	/// </summary>
	public void DrawRect (Rect rect)
	{
		if (!Settings.debug) {
			return;
		}
		Vector3 a = new Vector3 (rect.xMin, rect.yMin, 0);
		Vector3 b = new Vector3 (rect.xMax, rect.yMin, 0);
		Vector3 c = new Vector3 (rect.xMax, rect.yMax, 0);
		Vector3 d = new Vector3 (rect.xMin, rect.yMax, 0);
		Debug.DrawLine (a, b, Color.white);
		Debug.DrawLine (b, c, Color.white);
		Debug.DrawLine (c, d, Color.white);
		Debug.DrawLine (d, a, Color.white);
	}
}
