using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Futile container to be drawn by Futile when being added.
/// </summary>
public class Intro : FContainer
{
	/// <summary>
	/// Background layer 1.
	/// </summary>
	private FSprite menu_bg11;
	
	/// <summary>
	/// Background layer 2.
	/// </summary>
	private FSprite menu_bg12;

	/// <summary>
	/// Indices 0..2 hold logo_3, logo_4 and logo_5; nothing in this class reads the list after
	/// filling it.
	/// </summary>
	private List<FSprite> logos = new List<FSprite>();
	
	/// <summary>
	/// Intro instance' constructor.
	/// </summary>
	public Intro ()
	{
		// Play background music.
		FSoundManager.PlayMusic( "amb-3" );

		Functions_Native.HideAD();
		
		// Background non-moving layers
		FSprite menu_bg2 = new FSprite( "menu_bg2.png" ) { x = 0, y = -300 };
		FSprite menu_bg3 = new FSprite( "menu_bg3.png" ) { x = 0, y = 252 };
		
		// Background moving layers
		menu_bg11 = new FSprite( "menu_bg1.png" ) { x = 0, y = 136 };
		// Second copy of the same strip starts one width to the right so the two tile seamlessly
		// while scrolling.
		menu_bg12 = new FSprite( "menu_bg1.png" ) { y = 136 };
		menu_bg12.x = menu_bg12.width;

		// Logo
		FSprite logo_1 = new FSprite( "logo_1.png" ) { x = 143, y = 313 };
		HButton start_button = new HButton( "button_start.png" ) { x = 0, y = -48 };
		FSprite logo_2 = new FSprite( "logo_2.png" ) { x = -147, y = 362 };
		FSprite logo_3 = new FSprite( "logo_3.png" ) { x = -241, y = 287 };
		FSprite logo_4 = new FSprite( "logo_4.png" ) { x = -147, y = 287 };
		FSprite logo_5 = new FSprite( "logo_5.png" ) { x = -54, y = 287 };
		
		// Buttons
		HButton moregame_button = new HButton( "button_mg.png" ) { x = 210, y = -364 };
		HButton set_button = new HButton( "button_set.png" ) { x = 70, y = -364 };
		HButton gc_button = new HButton( "button_gc.png" ) { x = -70, y = -364 };
		HButton help_button = new HButton( "button_help.png" ) { x = -210, y = -364 };

		// Add sprites to self in order.
		AddChild( menu_bg2 );
		AddChild( menu_bg3 );
		AddChild( menu_bg11 );
		AddChild( menu_bg12 );
		AddChild( logo_1 );
		AddChild( start_button );
		AddChild( logo_2 );
		AddChild( logo_3 );
		AddChild( logo_4 );
		AddChild( logo_5 );
		AddChild( moregame_button );
		AddChild( set_button );
		AddChild( gc_button );
		AddChild( help_button );

		logos.Add(logo_3);
		logos.Add(logo_4);
		logos.Add(logo_5);

		// Moregame button
		if (!Functions_Native.IsMoregameEnable()) {
			moregame_button.scale = 0;
		}
		moregame_button.SignalRelease += delegate(FButton button) {
			Functions_Native.Moregame();
		};

		// GC button
		gc_button.SignalRelease += delegate(FButton button) {
			Functions_Native.ShowLeaderboard("info.garrenia.qhtwz.score");
		};

		// Starting the game button
		start_button.SignalRelease += delegate(FButton button) {
			Core.instance.GoToPage( typeof( Game ), null );
		};

		// Set up button
		set_button.SignalRelease += delegate(FButton button) {
			AddChild(new Setup());
		};

		// Help button
		help_button.SignalRelease += delegate(FButton button) {
			// Passing true opens Game in its help mode; null starts a normal game.
			Core.instance.GoToPage( typeof( Game ), new object[] {true} );
		};

		// Tell Futile that when it's updating, to run my Update() method.
		ListenForUpdate( Update );

		// This block overrides the layout above: leaderboard hidden, help centred, settings and a
		// new exit button placed either side.
		menu_bg11.alpha = menu_bg12.alpha = 0.9f;
		gc_button.scale = 0;
		help_button.x = 0;
		set_button.x = set_button.sprite.width;
		HButton back_button = new HButton( "button_back.png" );
		back_button.x = help_button.x - back_button.sprite.width;
		back_button.y = help_button.y;
		AddChild(back_button);
		// Multiplying by 1.4 after placement spreads the two side buttons outward, e.g. a 120 wide
		// sprite ends at x = 168.
		set_button.x *= 1.4f;
		back_button.x *= 1.4f;
		back_button.SignalRelease += delegate(FButton button) {
			Functions_Native.Exit();
		};
	}

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage ();
	}
	
	/// <summary>
	/// The update loop to keep the background moving to the left.
	/// </summary>
	private void Update ()
	{
		// Background movement.
		menu_bg11.x -= 1;
		menu_bg12.x -= 1;
		
		// When a strip has fully left the screen it jumps to the right of its twin, one width
		// ahead, keeping the loop gapless.
		if ( menu_bg11.x <= -menu_bg11.width )
			menu_bg11.x = menu_bg11.width;
		
		if ( menu_bg12.x <= -menu_bg12.width )
			menu_bg12.x = menu_bg12.width;

		// Escape maps to the Android back key, so back on the title screen exits the app.
		if(UnityEngine.Input.GetKeyDown(KeyCode.Escape)){
			Functions_Native.Exit();
		}
	}
	
	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage ();
		// Without removing the listener, Update would keep scrolling sprites after the page is
		// gone.
		RemoveListenForUpdate();
	}
	
}
