using UnityEngine;

/// <summary>
/// A full-screen layer of one colour that takes every touch reaching it, so nothing under it is
/// touched while a panel or popup is open.
/// </summary>
public class HMaskLayer : FSprite, FSingleTouchableInterface
{
	public HMaskLayer (Color color) : base ("Futile_White")
	{
		this.color = color;
		scaleX = Futile.screen.width / element.sourceSize.x;
		scaleY = Futile.screen.height / element.sourceSize.y;
		EnableSingleTouch ();
	}

	public bool HandleSingleTouchBegan (FTouch touch)
	{
		return true;
	}

	public void HandleSingleTouchMoved (FTouch touch)
	{
	}

	public void HandleSingleTouchEnded (FTouch touch)
	{
	}

	public void HandleSingleTouchCanceled (FTouch touch)
	{
	}
}
