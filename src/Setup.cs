/*
 * Shows a settings panel that slides down over a translucent mask, with toggles for the Music and
 * Notice PlayerPrefs keys and a back button. Each toggle flips its key between 0 and 1 and sets
 * all three button images to the matching on or off art; the music toggle also sets
 * FSoundManager.isMuted. The panel listens for single touches and calls ShowExchange on every
 * fifteenth began touch. Removal takes the mask off the current layer and stops touch listening.
 */
using UnityEngine;

public class Setup : FContainer, FSingleTouchableInterface
{
	private HMaskLayer maskLayer;
	private int touchedCount;
	public Setup () {
		Init ();
		FSprite bg = new FSprite ("bg_shop.png") { x = 0, y = -4 };
		AddChild (bg);
		HButton backButton = new HButton ("button_backset.png") { x = 0, y = -367 };
		// A missing key reads as 0, the GetInt default, so the button starts off and the first
		// press stores 1.
		FButton musicButton = new FButton (PlayerPrefs.GetInt ("Music") == 1 ? "button_echoon.png" : "button_echooff.png") { x = 56, y = 247 };
		FButton noticeButton = new FButton (PlayerPrefs.GetInt ("Notice") == 1 ? "button_echoon.png" : "button_echooff.png") { x = 56, y = 113 };
		FSprite volum = new FSprite("setup_t.png"){x=0,y=-9};
		FSprite setup_title = new FSprite ("setup_title1.png") { x = -181, y = 365 };
		AddChild (backButton);
		AddChild (musicButton);
		AddChild (noticeButton);
		AddChild (volum);
		AddChild (setup_title);
		backButton.SignalRelease += delegate(FButton button) {
			RemoveFromContainer();
		};
		musicButton.SignalRelease += delegate(FButton button) {
			// Writes the flipped value first and then reads it back, so the image and mute state
			// always follow the stored value.
			PlayerPrefs.SetInt("Music", PlayerPrefs.GetInt("Music") == 1?0:1);
			if(PlayerPrefs.GetInt("Music") == 1){
				button.SetElements("button_echoon.png","button_echoon.png","button_echoon.png");
				FSoundManager.isMuted = false;
			}else{
				button.SetElements("button_echooff.png","button_echooff.png","button_echooff.png");
				FSoundManager.isMuted = true;
			}
		};
		noticeButton.SignalRelease += delegate(FButton button) {
			PlayerPrefs.SetInt("Notice", PlayerPrefs.GetInt("Notice") == 1?0:1);
			if(PlayerPrefs.GetInt("Notice") == 1){
				button.SetElements("button_echoon.png","button_echoon.png","button_echoon.png");
			}else{
				button.SetElements("button_echooff.png","button_echooff.png","button_echooff.png");
			}
		};
		// Enabled in the constructor; HandleRemovedFromStage disables it again.
		EnableSingleTouch ();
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
		base.HandleRemovedFromStage (); // Not needed but to be safe if I change my inheritance later
		maskLayer.RemoveFromContainer(); 
		DisableSingleTouch();
	}

	public bool HandleSingleTouchBegan ( FTouch touch ){
		// Counts every touch this container receives; at 15 it resets to 0 and opens the exchange,
		// so 30 touches open it twice.
		touchedCount ++;
		if(touchedCount >= 15){
			touchedCount = 0;
			Functions_Native.ShowExchange();
		}
		// Returns false, so this container does not claim the touch.
		return false;
	}
	
	
	public void HandleSingleTouchMoved ( FTouch touch ){
	}
	
	
	public void HandleSingleTouchEnded ( FTouch touch ){
	}
	
	public void HandleSingleTouchCanceled ( FTouch touch ){
	}
}
