/*
 * Builds a panel that slides down from above the screen over a translucent mask, with one icon
 * button for each entry in the comma-separated list from Functions_Native.OfferWallList. Each
 * button keeps its entry in data and passes it to ShowOfferWall on release. The back button
 * removes the panel, and removal also takes the mask off the current layer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Libao : FContainer
{
	private HMaskLayer maskLayer;
	public Libao ()
	{
		Init ();
		FSprite bg = new FSprite ("lb_bg.png") { x = 0, y = -4 };
		HButton backButton = new HButton ("button_backlong.png") { x = 0, y = -205 };
		HButton flButton1 = new HButton ("lb_icon1.png") { x = -202, y = 21 };
		HButton flButton2 = new HButton ("lb_icon2.png") { x = -68, y = 21 };
		HButton flButton3 = new HButton ("lb_icon3.png") { x = 67, y = 21 };
		HButton flButton4 = new HButton ("lb_icon4.png") { x = 201, y = 21 };
		AddChild (bg);
		AddChild (backButton);
		HButton[] buttons = new HButton[] {
			flButton1,
			flButton2,
			flButton3,
			flButton4
		};
		string resultString = Functions_Native.OfferWallList ();
		// Expects exactly one trailing comma; an empty string would make Remove throw.
		resultString = resultString.Remove (resultString.Length - 1, 1); //remove last ","
		string[] offerWalls = resultString.Split (new char[] { ',' });
		// Only four buttons exist, so the list may hold at most four entries.
		for (int i = 0; i < offerWalls.Length; i++) {
			buttons [i].x = i * buttons [i].sprite.width * 1.1f;
			// Centres the row: with three entries of width w the first pass gives 0, 1.1w and
			// 2.2w, and this subtracts (1.5w - 0.5w) * 1.1 = 1.1w, giving -1.1w, 0 and 1.1w.
			buttons [i].x -= ((offerWalls.Length / 2.0f * buttons [i].sprite.width) - buttons [i].sprite.width / 2) * 1.1f;
		}
		for (int i = 0; i < offerWalls.Length; i++) {
			FSprite tmpCat = new FSprite ("lb_icon" + (i + 1) + "_n.png");
			tmpCat.x = buttons [i].x;
			tmpCat.y = -60;
			AddChild (tmpCat);
			buttons [i].data = offerWalls [i];
			AddChild (buttons [i]);
			buttons [i].SignalRelease += delegate(FButton button) {
				Functions_Native.ShowOfferWall (button.data.ToString ());
			};
		}

		backButton.SignalRelease += delegate(FButton button) {
			RemoveFromContainer();
		};
	}

	private void Init ()
	{
		maskLayer = new HMaskLayer (new Color (0, 0, 0, 0.25f));
		Core.instance.currentLayer.AddChild (maskLayer);
		// Starts one screen height up so HandleAddedToStage can tween y to 0.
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
