using UnityEngine;

/// <summary>
/// A tile on the board, or the preview in the top bar. tag is the tile value; px and py its cell.
/// </summary>
public class Card : FContainer
{
	public FSprite sprite;
	public int px;
	public int py;
	public int tag;
	public float vx;
	public float vy;
	public bool isMovable = true;
	public bool isSource;
	public bool isTarget;

	public Card (string elementName)
	{
		sprite = new FSprite (elementName);
		AddChild (sprite);
	}

	/// <summary>
	/// The card's bounds where it stands now.
	/// </summary>
	public Rect rect {
		get { return new Rect (x - sprite.width / 2, y - sprite.height / 2, sprite.width, sprite.height); }
	}

	/// <summary>
	/// A short pop of the image when a merge lands; the card itself stays free for its move tween.
	/// </summary>
	public void EffectMix ()
	{
		Go.to (sprite, 0.1f, new GoTweenConfig ().floatProp ("scale", 1.2f).setIterations (2, GoLoopType.PingPong));
	}
}
