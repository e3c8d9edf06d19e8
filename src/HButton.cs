using UnityEngine;

/// <summary>
/// A button with one image for all its states.
/// </summary>
public class HButton : FButton
{
	public HButton (string elementName) : base (elementName, elementName, elementName)
	{
	}
}
