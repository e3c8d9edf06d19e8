/*
 * Shows the about panel over a quarter-dark mask that Init puts on the current page. Init parks
 * the panel one screen height up, and once the panel is on the stage a half-second back-out tween
 * drops it to y 0. The back button takes the panel off, and leaving the stage removes the mask
 * too.
 */
using UnityEngine;

/// <summary>
/// About panel; slides down from above the screen onto a dimming mask, like Setup and Shop.
/// </summary>
public class Aboutus : FContainer
{
	private HMaskLayer maskLayer;
	public Aboutus ()
	{
		Init ();
		FSprite bg = new FSprite ("bg_shop.png") { x = 0, y = -4 };
		FSprite title = new FSprite ("about_title1.png") { x = -181, y = 365 };
		HButton backButton = new HButton ("button_backset.png") { x = 0, y = -367 };
		AddChild (bg);
		AddChild (title);
		AddChild (backButton);
		backButton.SignalRelease += delegate(FButton button) {
			RemoveFromContainer();
		};
	}

	private void Init ()
	{
		maskLayer = new HMaskLayer (new Color (0, 0, 0, 0.25f));
		Core.instance.currentLayer.AddChild (maskLayer);
		y = Futile.screen.height;
	}

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage ();

		Go.to (this, 0.5f, new GoTweenConfig().floatProp("y", 0).setEaseType (GoEaseType.BackOut));
		FSoundManager.PlaySound("bubble3");
	}

	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage ();
		maskLayer.RemoveFromContainer();
	}
}
