// Futile, the 2D scene graph the game is built on: a small working replacement written from the
// game's calls, with only the members it uses. The per-frame update, touch handling and the stage's
// draw order are real; there is no renderer (the stage tree is what the player shows) and no audio
// device (FSoundManager is a stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Futile : MonoBehaviour
{
	public static Futile instance;
	public static FScreen screen;
	public static FStage stage;
	public static FAtlasManager atlasManager;
	public static FTouchManager touchManager;
	internal static List<Action> updateListeners;

	public void Init ()
	{
		instance = this;
		screen = new FScreen ();
		atlasManager = new FAtlasManager ();
		touchManager = new FTouchManager ();
		updateListeners = new List<Action> ();
		stage = new FStage ();
	}

	private void Update ()
	{
		touchManager.Update ();
		foreach (Action listener in updateListeners.ToArray ()) {
			// A node that left the stage earlier in this frame is not updated any more.
			if (updateListeners.Contains (listener))
				listener ();
		}
	}

	private void LateUpdate ()
	{
		stage.Redraw (false, true);
	}
}

/// <summary>
/// A portrait screen of 640 × 960; stage coordinates have their origin at its centre, y up.
/// </summary>
public class FScreen
{
	public float width = 640;
	public float height = 960;
	public float halfWidth { get { return width / 2; } }
	public float halfHeight { get { return height / 2; } }
}

public class FAtlasElement
{
	public string name;
	public Vector2 sourceSize;
}

public class FAtlasManager
{
	private Dictionary<string, FAtlasElement> elements = new Dictionary<string, FAtlasElement> ();

	/// <summary>
	/// Loads Resources/path.txt beside the game: one element a line, "name width height".
	/// </summary>
	public void LoadAtlas (string path)
	{
		foreach (string line in File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "Resources", path + ".txt"))) {
			string[] parts = line.Split (' ');
			if (parts.Length == 3)
				elements [parts [0]] = new FAtlasElement { name = parts [0], sourceSize = new Vector2 (int.Parse (parts [1]), int.Parse (parts [2])) };
		}
	}

	public FAtlasElement GetElementWithName (string elementName)
	{
		FAtlasElement element;
		if (!elements.TryGetValue (elementName, out element))
			throw new ArgumentException ("Couldn't find element named '" + elementName + "'");
		return element;
	}
}

/// <summary>
/// Offers each new touch to the enabled single-touchables from the highest touchPriority down;
/// the first that takes it alone gets its moves and its end.
/// </summary>
public class FTouchManager
{
	private List<FSingleTouchableInterface> singleTouchables = new List<FSingleTouchableInterface> ();
	private Dictionary<int, FSingleTouchableInterface> owners = new Dictionary<int, FSingleTouchableInterface> ();

	public void AddSingleTouchTarget (FSingleTouchableInterface touchable)
	{
		if (!singleTouchables.Contains (touchable))
			singleTouchables.Add (touchable);
	}

	public void RemoveSingleTouchTarget (FSingleTouchableInterface touchable)
	{
		singleTouchables.Remove (touchable);
	}

	public void Update ()
	{
		foreach (Touch touch in Input.touches) {
			FTouch fTouch = new FTouch ();
			fTouch.fingerId = touch.fingerId;
			fTouch.position = new Vector2 (touch.position.x - Futile.screen.halfWidth, touch.position.y - Futile.screen.halfHeight);
			fTouch.deltaPosition = touch.deltaPosition;
			fTouch.phase = touch.phase;
			if (touch.phase == TouchPhase.Began) {
				List<FSingleTouchableInterface> targets = new List<FSingleTouchableInterface> (singleTouchables);
				targets.Sort ((a, b) => b.touchPriority.CompareTo (a.touchPriority));
				foreach (FSingleTouchableInterface target in targets) {
					if (singleTouchables.Contains (target) && target.HandleSingleTouchBegan (fTouch)) {
						owners [touch.fingerId] = target;
						break;
					}
				}
				continue;
			}
			FSingleTouchableInterface owner;
			if (!owners.TryGetValue (touch.fingerId, out owner))
				continue;
			if (touch.phase == TouchPhase.Ended)
				owners.Remove (touch.fingerId);
			// A node that left the stage or stopped taking touches gets no more of its touch.
			if (!singleTouchables.Contains (owner))
				continue;
			if (touch.phase == TouchPhase.Moved)
				owner.HandleSingleTouchMoved (fTouch);
			else
				owner.HandleSingleTouchEnded (fTouch);
		}
	}
}

/// <summary>
/// Stands in for Futile's sound manager: there is no audio device, so nothing is heard; it keeps
/// the name of the music asked for.
/// </summary>
public class FSoundManager
{
	public static bool isMuted;
	public static string currentMusic;

	public static void PlaySound (string soundName)
	{
	}

	public static void PlayMusic (string musicName)
	{
		currentMusic = musicName;
	}

	public static void StopMusic ()
	{
		currentMusic = null;
	}
}

public struct FLetterQuad
{
}

public static class RectExtensions
{
	/// <summary>
	/// True only where the rects overlap; rects that only share an edge do not intersect.
	/// </summary>
	public static bool CheckIntersect (this Rect rect, Rect otherRect)
	{
		return rect.xMin < otherRect.xMax && otherRect.xMin < rect.xMax && rect.yMin < otherRect.yMax && otherRect.yMin < rect.yMax;
	}
}
