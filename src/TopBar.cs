/*
 * Builds a game's top bar and keeps its step count regenerating over time, and receives purchase,
 * share and offerwall callbacks that credit steps. The TopBar constructor creates the sprites,
 * labels and buttons, then registers StepUpdate to run every frame until the bar leaves the stage.
 * StepUpdate reads a start time saved under the PlayerPrefs key "Timer", fills a progress bar and
 * adds one step per elapsed Settings.span seconds. WrapperHandler changes GM and Settings, then
 * refreshes the bar through UpdateStep when the current layer is a Game. Shared Futile-style
 * structs, interfaces and threading delegates follow.
 */
using System;
using UnityEngine;
public class TopBar : FContainer
{
	private HLabel step;
	/// <summary>
	/// Progress bar for the next step; its scaleX runs from 0 to 1 as elapsed time approaches
	/// Settings.span.
	/// </summary>
	private FSprite title_b1;
	public TopBar()
	{
		Functions_Native.ShowAD();
		HButton button_free = new HButton("button_free.png");
		button_free.x = 184;
		button_free.y = 27;
		HButton button_menu = new HButton("button_menu.png");
		button_menu.x = 108;
		button_menu.y =-37;
		HButton button_shop = new HButton("button_shop.png");
		button_shop.x = 217;
		button_shop.y = -37;
		FSprite title_b = new FSprite("title_b.png");
		title_b.x = -200;
		title_b.y = -35;
		FSprite title_s = new FSprite("title_s.png");
		title_s.x = -200;
		title_s.y = 29;
		FSprite title_next_bg = new FSprite("title_next_bg.png");
		title_next_bg.x = -8;
		title_next_bg.y = -2;
		FSprite title_next = new FSprite("title_next.png");
		title_next.x = -7;
		title_next.y = 57;
		AddChild(button_free);
		AddChild(button_menu);
		AddChild(button_shop);
		title_b1 = new FSprite("title_b1.png");
		// Starting from title_b's centre, setting anchorX to 0 and shifting left by half the width
		// pins the left edge, so scaling grows the bar rightward.
		title_b1.SetPosition(title_b.GetPosition());
		title_b1.anchorX = 0;
		title_b1.x -= title_b1.width/2;
		AddChild(title_b1);
		// Adding title_b1 before title_b draws title_b over the bar.
		AddChild(title_b);
		AddChild(title_s);
		AddChild(title_next_bg);
		AddChild(title_next);
		button_shop.SignalRelease += delegate(FButton button)
		{
			Futile.stage.AddChild(new Shop());
		};
		button_free.SignalRelease += delegate(FButton button)
		{
			Futile.stage.AddChild(new Libao());
		};
		
		if(!Functions_Native.IsOfferWallsEnabled())
		{
			// A scale of 0 hides the button, but it stays a child and keeps its release handler.
			button_free.scale = 0.0f;
		}
		
		button_menu.SignalRelease += delegate(FButton button)
		{
			Core.instance.GoToPage(typeof(Intro), null);
		};
		HLabel scoreLabel = new HLabel("shop_mbg_number2", Functions.LoadData("Score"), 10);
		scoreLabel.x = title_s.x + 40;
		scoreLabel.y = title_s.y;
		scoreLabel.setAlign("right");
		AddChild(scoreLabel);
		step = new HLabel("shop_mbg_number1", GM.Step.ToString(), 10);
		step.x = title_b.x + 64;
		step.y = title_b.y;
		step.setAlign("right");
		AddChild(step);
		// Paired with RemoveListenForUpdate in HandleRemovedFromStage.
		ListenForUpdate(StepUpdate);
		HButton button_about = new HButton("button_about.png");
		button_about.y = button_menu.y;
		button_about.x = button_free.x;
		button_about.SignalRelease += delegate(FButton button)
		{
			Futile.stage.AddChild(new Aboutus());
		};
		AddChild(button_about);
		// button_about took button_menu's old row, so menu and shop move up to button_free's row.
		button_menu.y = button_free.y;
		button_shop.y = button_free.y;
	}
	/// <summary>
	/// Refreshes the label, and deletes "Timer" in unlimited mode or at the cap so regeneration
	/// stops.
	/// </summary>
	public void UpdateStep()
	{
		step.text = GM.Step.ToString();
		
		if (Settings.Unlimited)
		{
			if (PlayerPrefs.HasKey("Timer"))
			{
				PlayerPrefs.DeleteKey("Timer");
			}
			return;
		}
		
		if (GM.Step >= GM.MaxStep)
		{
			if (PlayerPrefs.HasKey("Timer"))
			{
				PlayerPrefs.DeleteKey("Timer");
			}
		}
	}
	private void StepUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Core.instance.GoToPage(typeof(Intro), null);
		}
		if (PlayerPrefs.HasKey("Timer") == false)
		{
			// With no timer running, the bar is shown full.
			if (title_b1.scaleX != 1f) title_b1.scaleX = 1f;
			return;
		}
		// Parsed with Convert.ToDateTime and written back with ToString, both in the current
		// culture.
		DateTime date1 = Convert.ToDateTime(PlayerPrefs.GetString("Timer"));
		DateTime date2 = DateTime.Now;
		// Example: span 60 and a timer set 90 seconds ago give secondsLeft -30. The loop runs
		// once, adding a step and moving the stored timer forward one minute. Next frame the
		// elapsed time is 30, so scaleX is 0.5.
		double secondsLeft = Settings.span - (date2 - date1).TotalSeconds;
		title_b1.scaleX = (float)(date2 - date1).TotalSeconds / Settings.span;
		while (secondsLeft <= 0)
		{
			title_b1.scaleX = 1f;
			secondsLeft += Settings.span;
			GM.AddStep(1);
			if (GM.Step >= GM.MaxStep)
			{
				title_b1.scaleX = 1f;
				PlayerPrefs.DeleteKey("Timer");
				UpdateStep();
				return;
			}
			DateTime timer = Convert.ToDateTime(PlayerPrefs.GetString("Timer"));
			// span/60f converts seconds to minutes, so a span of 30 advances the timer by 0.5
			// minutes.
			DateTime newTimer = timer.AddMinutes(Settings.span/60f);
			PlayerPrefs.SetString("Timer", newTimer.ToString());
			UpdateStep();
		}
	}
	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		RemoveListenForUpdate();
	}
}

public class WrapperHandler : MonoBehaviour
{
	public static WrapperHandler instance;
	public WrapperHandler()
	{
		
	}
	
	private void Awake()
	{
		// The last instance to run Awake replaces any earlier one.
		instance = this;
	}
	
	public void IAPHandler(string id)
	{
		TopBar topBar = null;
		// This is an exact type match, so a layer derived from Game gets no refresh here.
		if(Core.instance.currentLayer.GetType() == typeof(Game))
		{
			topBar = (Core.instance.currentLayer as Game).menu;
		}
		
		if(id == "info.garrenia.qhtwz.step250")
		{
			// Step packs add nothing once unlimited mode is on.
			if(Settings.Unlimited)
				return;
			
			GM.Step += 250;
			
			if(topBar != null)
				topBar.UpdateStep();
		}
		else
		if(id == "info.garrenia.qhtwz.step1000")
		{
			if(Settings.Unlimited)
				return;
			
			GM.Step += 1000;
			
			if(topBar != null) 
				topBar.UpdateStep();
		}
		else
		if(id == "info.garrenia.qhtwz.unlimited")
		{
			Functions.SaveData("Unlimited", "1");
			Settings.Unlimited = true;
			
			// The unlimited flag is persisted, and the step count is set high at once.
			GM.Step = 99999;
			if(topBar != null) 
				topBar.UpdateStep();
		}
		else
		if(id == "info.garrenia.qhtwz.speedup")
		{
			Functions.SaveData("Speedup", "1");
			// The flag is persisted, and regeneration becomes one step every 30 seconds.
			Settings.span = 30;
		}
		else
		if(id == "info.garrenia.qhtwz.limit2x")
		{
			// The stored key makes the doubling apply once; a repeat purchase returns before
			// touching GM.MaxStep.
			if(Functions.hasKey("limit2x"))
				return;
			
			Functions.SaveData("limit2x", "1");
			
			GM.MaxStep *= 2;
		}
	}
	
	public void OnShared(string val)
	{
		GM.Step += 100;
		// An as-cast, so layers derived from Game are refreshed too.
		Game game = Core.instance.currentLayer as Game;
		if(game != null)
		{
			game.menu.UpdateStep();
		}
	}
	
	public void OnOfferwall(string val)
	{
		// val must be a decimal integer string; otherwise Convert.ToInt64 throws FormatException.
		Int64 x = Convert.ToInt64(val);
		GM.Step += (int)x;
		
		if(Core.instance.currentLayer.GetType() == typeof(Game))
		{
			(Core.instance.currentLayer as Game).menu.UpdateStep();
		}
	}
}

public enum FLabelAlignment
{
	/// <summary>
	/// Values run 0 to 3 in declaration order.
	/// </summary>
	Center = 0,
	Left,
	Right,
	Custom
}

public struct FLetterQuadLine 
{
	public Rect bounds;
	public int letterCount;
	public FLetterQuad[] quads;
}

public interface FMultiTouchableInterface
{
	void HandleMultiTouch(FTouch[] touches);
}

public interface FRenderableLayerInterface
{
	void Update(int depth);
}

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
	int touchPriority {get;}
}

public struct FStageTransform 
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localScale;
}

public struct FTouch 
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public int tapCount;
	public TouchPhase phase;
}

public struct Int1x1 {
	public int x;
	public int y;
}

public enum TextType
{
	None,
	OutOfStep, 
	ReviewOnGame,
	ReviewOnResult
}

namespace Frankfort.Threading {
	/// <summary>
	/// Implementers supply the work to run on a worker thread and a way to stop it.
	/// </summary>
	public interface IThreadWorkerObject  {
		void ExecuteThreadedWork() ;
		void AbortThreadedWork() ;
	}

	public delegate void MultithreadedWorkloadComplete<T>(T[] workLoad);
	/// <summary>
	/// Receives the workload array with the first and last index of the finished slice.
	/// </summary>
	public delegate void MultithreadedWorkloadPackageComplete<T>(T[] workLoad, int firstIndex, int lastIndex);
	public delegate void ThreadDispatchDelegate();
	public delegate void ThreadDispatchDelegateArg(object arg);
	public delegate object ThreadDispatchDelegateArgReturn(object arg);
	public delegate object ThreadDispatchDelegateReturn();
	public delegate void ThreadPoolSchedulerEvent( IThreadWorkerObject[] finishedObjects);
	public delegate void ThreadedWorkCompleteEvent( IThreadWorkerObject finishedObject );
}

namespace Frankfort.Threading.Internal {
	public delegate void ThreadWorkloadExecutorArgIndexed<T>(T workload, int workloadIndex, object extraArgument);
	public delegate void ThreadWorkloadExecutorArg<T>(T workload, object extraArgument);
	public delegate void ThreadWorkloadExecutorIndexed<T>(T workload, int workloadIndex);
	public delegate void ThreadWorkloadExecutor<T>(T workload);
}
