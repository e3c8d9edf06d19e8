/*
 * Wraps a TextMesh on a new GameObject of its own so that a node can carry system-font text; text,
 * size and colour read and write the mesh directly.
 */
using UnityEngine;

/// <summary>
/// A text label in the system font, held by a TextMesh.
/// </summary>
public class HSysLabel : FNode
{
	public TextMesh textMesh;

	public HSysLabel (bool isCentered, bool isBold, bool isItalic)
	{
		textMesh = new GameObject ("HSysLabel").AddComponent<TextMesh> ();
		textMesh.anchor = isCentered ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
		// Bold and italic together need the combined style, and with neither flag the mesh keeps
		// its default style.
		if (isBold && isItalic) {
			textMesh.fontStyle = FontStyle.BoldAndItalic;
		} else if (isBold) {
			textMesh.fontStyle = FontStyle.Bold;
		} else if (isItalic) {
			textMesh.fontStyle = FontStyle.Italic;
		}
	}

	public string text {
		get { return textMesh.text; }
		set { textMesh.text = value; }
	}

	public int size {
		get { return textMesh.fontSize; }
		set { textMesh.fontSize = value; }
	}

	public Color color {
		get { return textMesh.color; }
		set { textMesh.color = value; }
	}
}
