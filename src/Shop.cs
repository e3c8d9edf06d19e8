/*
 * Builds a store panel that slides down over a translucent mask. Five buy buttons are mapped from
 * top to bottom onto five product identifiers; each keeps its identifier in data, and
 * ButtonHandler passes it to Functions_Native.Purchase. The restore button is wired but hidden at
 * scale 0. The back button is centred and removes the panel, and removal also takes the mask off
 * the current layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop : FContainer
{
	public Shop ()
	{
		Init ();
		FSprite bg = new FSprite ("bg_shop.png") { x = 0, y = -4 };
		FSprite title = new FSprite ("shop_title1.png"){ x = -181, y = 365 };
		FSprite text = new FSprite("shop_t1.png"){x=0,y=0};
		// Only this sprite is added, at its default position.
		text = new FSprite ("shop_t1_mm.png");
		HButton restoreButton = new HButton ("button_hf.png"){ x = -115, y = -365 };
		HButton backButton = new HButton ("button_enterback.png"){ x = 155, y = -365 };
		AddChild (bg);
		AddChild (title);
		AddChild (text);
		AddChild (restoreButton);
		AddChild (backButton);
		HButton b5 = new HButton("button_buy.png"){x=229,y=250};
		HButton b4 = new HButton("button_buy.png"){x=229,y=124};
		HButton b3 = new HButton("button_buy.png"){x=229,y=-2};
		HButton b2 = new HButton("button_buy.png"){x=229,y=-128};
		HButton b1 = new HButton("button_buy.png"){x=229,y=-254};
		AddChild(b5);
		AddChild(b4);
		AddChild(b3);
		AddChild(b2);
		AddChild(b1);

		List<HButton> buttons = new List<HButton> ();
		// The list runs from b5 at y 250 down to b1 at y -254, so productIds[0] goes to the top
		// button.
		buttons.Add(b5);
		buttons.Add(b4);
		buttons.Add(b3);
		buttons.Add(b2);
		buttons.Add(b1);

		string[] productIds = new string[]{
			"info.garrenia.qhtwz.step250",
			"info.garrenia.qhtwz.step1000",
			"info.garrenia.qhtwz.unlimited",
			"info.garrenia.qhtwz.speedup",
			"info.garrenia.qhtwz.limit2x"
		};
		// Bound to 5 so buttons and productIds must both keep five entries.
		for (int i = 0; i < 5; i++) {
			buttons[i].data = productIds[i];
			buttons[i].SignalRelease += ButtonHandler;
		}

		backButton.SignalRelease += delegate(FButton button) {
			RemoveFromContainer();
		};

		restoreButton.SignalRelease += delegate(FButton button) {
			Functions_Native.Restore();
		};

		// The restore button keeps its handler but cannot be seen at scale 0; the back button is
		// then centred in place of the pair.
		restoreButton.scale = 0;
		backButton.x = 0;
	}

	private void ButtonHandler (FButton button)
	{
		// data was set from productIds in the constructor, so ToString returns the product
		// identifier.
		Functions_Native.Purchase (button.data.ToString ());
	}

	private HMaskLayer maskLayer;

	private void Init ()
	{
		maskLayer = new HMaskLayer (new Color (0, 0, 0, 0.25f));
		// The mask goes on the current layer, not inside this container, so HandleRemovedFromStage
		// must remove it.
		Core.instance.currentLayer.AddChild (maskLayer);
		// Starts one screen height up so HandleAddedToStage can slide it to y = 0 with a BackOut
		// ease.
		y = Futile.screen.height;
	}
	
	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage (); // Not needed but to be safe if I change my inheritance later
		
		Go.to (this, 0.5f, new GoTweenConfig().floatProp("y", 0).setEaseType (GoEaseType.BackOut));
		FSoundManager.PlaySound("bubble3");
	}
	
	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage (); // Not needed but to be safe if I change my inheritance later
		maskLayer.RemoveFromContainer(); // Remove the previouslly created mask layer off the stage.
	}
}
