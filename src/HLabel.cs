using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A number drawn with digit images: each character is the element fontName + "_" + character +
/// ".png". At most charNum characters are shown.
/// </summary>
public class HLabel : FContainer
{
	private string fontName;
	private int charNum;
	private string _text;
	private string align = "left";
	private List<FSprite> letters = new List<FSprite> ();

	public HLabel (string fontName, string text, int charNum)
	{
		this.fontName = fontName;
		this.charNum = charNum;
		this.text = text;
	}

	public string text {
		get {
			return _text;
		}
		set {
			_text = value;
			Layout ();
		}
	}

	/// <summary>
	/// "left" starts the text at x, "right" ends it there, "center" centres it on it.
	/// </summary>
	public void setAlign (string align)
	{
		this.align = align;
		Layout ();
	}

	private void Layout ()
	{
		letters.ForEach (letter => letter.RemoveFromContainer ());
		letters.Clear ();
		float width = 0;
		for (int i = 0; i < _text.Length && i < charNum; i++) {
			FSprite letter = new FSprite (fontName + "_" + _text [i] + ".png");
			letter.x = width + letter.width / 2;
			width += letter.width;
			letters.Add (letter);
			AddChild (letter);
		}
		float offset = align == "right" ? -width : (align == "center" ? -width / 2 : 0);
		letters.ForEach (letter => letter.x += offset);
	}
}
