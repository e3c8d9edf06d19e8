// Stands in for the Unity player on the device, the host's part and no more: it starts Core on a
// GameObject, runs frames, feeds typed touches and keys, and prints the stage (there is no
// renderer). Commands, one a line on standard input, in stage coordinates (origin at the centre,
// y up):
//   tap X Y             a touch that begins and ends at X, Y
//   drag X1 Y1 X2 Y2    a touch from the first point to the second, in moves of at most 16 pixels
//   key escape          the Escape (Android back) key down for one frame
//   wait N              run N frames of 1/60 s
//   show                print the stage, a line a node
// It ends at the end of its input, or when the game asks the native side to Exit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	public static void Main ()
	{
		Start ();
		string line;
		while (!AndroidJavaClass.calls.Contains ("Exit()") && (line = Console.ReadLine ()) != null) {
			if (line.Trim () != "") {
				Console.WriteLine ("> " + line.Trim ());
				Command (line);
			}
		}
		PlayerLoop.Quit ();
	}

	/// <summary>
	/// Starts the game as the engine does, and runs its first frame.
	/// </summary>
	public static void Start ()
	{
		new GameObject ("Core").AddComponent<Core> ();
		PlayerLoop.RunFrame ();
	}

	public static void Command (string line)
	{
		string[] words = line.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float[] n = words.Skip (1).Select (word => float.TryParse (word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0).ToArray ();
		if (words [0] == "tap" && n.Length == 2) {
			Touch (n [0], n [1], n [0], n [1]);
		} else if (words [0] == "drag" && n.Length == 4) {
			Touch (n [0], n [1], n [2], n [3]);
		} else if (words [0] == "key" && words.Length == 2 && words [1] == "escape") {
			PlayerLoop.RunFrame (null, KeyCode.Escape);
		} else if (words [0] == "wait" && n.Length == 1) {
			for (int i = 0; i < n [0]; i++)
				PlayerLoop.RunFrame ();
		} else if (words [0] == "show") {
			Console.WriteLine ("music: " + (FSoundManager.currentMusic ?? "none") + (FSoundManager.isMuted ? " (muted)" : ""));
			Show (Futile.stage, 0);
		} else {
			Console.WriteLine ("commands: tap X Y | drag X1 Y1 X2 Y2 | key escape | wait N | show");
		}
	}

	private static void Touch (float x1, float y1, float x2, float y2)
	{
		// The engine's touches are in screen pixels, with the origin at the bottom left.
		Vector2 centre = new Vector2 (Futile.screen.halfWidth, Futile.screen.halfHeight);
		Vector2 from = new Vector2 (x1, y1) + centre;
		Vector2 to = new Vector2 (x2, y2) + centre;
		Vector2 at = from;
		Send (from, new Vector2 (0, 0), TouchPhase.Began);
		int moves = (int)Math.Ceiling (Vector2.Distance (from, to) / 16);
		for (int i = 1; i <= moves; i++) {
			Vector2 next = from + (to - from) * ((float)i / moves);
			Send (next, next - at, TouchPhase.Moved);
			at = next;
		}
		Send (to, new Vector2 (0, 0), TouchPhase.Ended);
	}

	private static void Send (Vector2 position, Vector2 delta, TouchPhase phase)
	{
		PlayerLoop.RunFrame (new Touch[] { new Touch { position = position, deltaPosition = delta, phase = phase } });
	}

	private static void Show (FNode node, int depth)
	{
		string line = new string (' ', depth * 2) + node.GetType ().Name;
		PropertyInfo text = node.GetType ().GetProperty ("text");
		if (node is FSprite)
			line += " " + ((FSprite)node).element.name;
		else if (text != null)
			line += " \"" + text.GetValue (node) + "\"";
		line += " " + Number (node.x) + "," + Number (node.y);
		if (node.alpha != 1)
			line += " alpha " + Number (node.alpha);
		if (node.scaleX != 1 || node.scaleY != 1)
			line += " scale " + Number (node.scaleX) + (node.scaleY != node.scaleX ? "x" + Number (node.scaleY) : "");
		if (!node.isVisible)
			line += " invisible";
		Console.WriteLine (line);
		FContainer container = node as FContainer;
		if (container != null && text == null) {
			for (int i = 0; i < container.GetChildCount (); i++)
				Show (container.GetChildAt (i), depth + 1);
		}
	}

	private static string Number (float value)
	{
		return value.ToString ("0.##", CultureInfo.InvariantCulture);
	}
}
