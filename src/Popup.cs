/*
 * Builds a modal tip box whose message and button actions depend on textType. With type 0 it shows
 * two buttons, button1 on the left and button2 on the right; otherwise only button2 exists, so
 * each button1 handler sits behind a null check. The clear mask is a child of the popup, below the
 * background, and goes away with it.
 */
using UnityEngine;

public class Popup : FContainer {

	public Popup (TextType textType, int type = 0) {
		HMaskLayer maskLayer = new HMaskLayer (Color.clear);
		AddChild (maskLayer);
		FSprite bg = new FSprite ("bg_tips.png") { x = 0, y = -2 };
		AddChild (bg);
		HButton button1 = null;
		HButton button2 = null;
		if (type == 0) {
			button2 = new HButton ("quit_n.png") { x = 122, y = -81 };
			button1 = new HButton ("button_con.png") { x = -122, y = -81 };
			AddChild (button2);
			AddChild (button1);
		} else {
			button2 = new HButton ("button_backlong.png") { x = 0, y = -81 };
			AddChild (button2);
		}

		if (textType == TextType.OutOfStep) {
			HSysLabel label = new HSysLabel (true, false, false);
			label.text = "步数用完了~\n" + "休息一下吧!";
			label.size = 38;
			label.color = Color.black;
			label.y = 34;
			AddChild (label);
			button2.SignalRelease += delegate(FButton button) {
				RemoveFromContainer();
				// Closes this popup, then adds a Shop to the stage rather than to the current
				// layer.
				Futile.stage.AddChild(new Shop());
			};
			if (button1 != null) {
				button1.SignalRelease += delegate(FButton button) {
					RemoveFromContainer ();
				};
			}
		} else if (textType == TextType.ReviewOnGame) {
			HSysLabel label = new HSysLabel (true, false, false);
			label.text = "步数用完了~\n五星评价可以得到额外的500步！\n现在就去吧！";
			label.size = 30;
			label.color = Color.black;
			label.y = 34;
			AddChild (label);
			button2.SignalRelease += delegate(FButton button) {
				RemoveFromContainer();
				Futile.stage.AddChild(new Shop());
			};
			if (button1 != null) {
				button1.SignalRelease += delegate(FButton button) {
					// Grants 500 steps and stores Reviewed as "1" before refreshing the step count
					// shown in the top bar.
					GM.Step += 500;
					Functions.SaveData("Reviewed","1");
					// The cast requires Game to be the current layer while this popup is open.
					TopBar topBar = (Core.instance.currentLayer as Game).menu;
					topBar.UpdateStep();
					RemoveFromContainer ();
					// Runs after RemoveFromContainer, so the popup is already gone when the native
					// review opens.
					Functions_Native.Review();
				};
			}
		} else if (textType == TextType.ReviewOnResult) {
			HSysLabel label = new HSysLabel (true, false, false);
			label.text = "恭喜您获得高分！\n欢迎您给我们的游戏做出评价！";
			label.size = 30;
			label.color = Color.black;
			label.y = 34;
			AddChild (label);
			button2.SignalRelease += delegate(FButton button) {
				RemoveFromContainer();
			};
			if (button1 != null) {
				button1.SignalRelease += delegate(FButton button) {
					Functions.SaveData("Reviewed","1");
					RemoveFromContainer ();
					Functions_Native.Review();
				};
			}
		}
	}
}
