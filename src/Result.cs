/*
 * Shows the end-of-game score sheet. Count reads the saved archive, turns each value into 3^rank
 * points, totals them per value in scoreTable, updates the saved high score and deletes the
 * archive. The constructor then draws eight entries, swaps the art of any with no points, and
 * tweens each nonzero per-value label and then the total, 0.3 s apart. When the total finishes, a
 * best-score badge may pop in and the back and share buttons fade in. The panel slides down from
 * above and removes its mask when taken off the stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Result : FContainer
{
	private bool newHighScore;
	private List<HExtraLabel> scoreLabels = new List<HExtraLabel>();
	private Dictionary<int,int> scoreTable;
	private long finalIntScore;
	private long _oldScoreForReviewCheck;
	private HMaskLayer maskLayer;
	public Result () {
		// Starts one screen height up; HandleAddedToStage tweens y to 0.
		y = Futile.screen.height;
		maskLayer = new HMaskLayer (new Color (0, 0, 0, 0.25f));
		Core.instance.currentLayer.AddChild (maskLayer);
		FSprite bg = new FSprite ("bg_shop.png") { x = 0, y = -4 };
		AddChild (bg);
		FSprite cat_1 = new FSprite ("12_s.png"){ x = -216, y = 245 };
		FSprite cat_2 = new FSprite ("24_s.png"){ x = 56, y = 245 };
		FSprite cat_3 = new FSprite ("48_s.png"){ x = -216, y = 122 };
		FSprite cat_4 = new FSprite ("96_s.png"){ x = 56, y = 122 };
		FSprite cat_5 = new FSprite ("192_s.png"){ x = -216, y = -2 };
		FSprite cat_6 = new FSprite ("384_s.png"){ x = 56, y = -2 };
		FSprite cat_7 = new FSprite ("768_s.png"){ x = -216, y = -125 };
		FSprite cat_8 = new FSprite ("1536_s.png"){ x = 56, y = -125 };
		FSprite over_bestscore = new FSprite ("over_bestscore.png") { x = 208, y = -248 };
		FSprite title = new FSprite ("over_title1.png"){ x = -181, y = 365 };
		FSprite scoreText = new FSprite ("over_score.png"){ x = 50, y = 355 };
		HButton button_back_o = new HButton ("button_back_o.png"){ x = 141, y = -367 };
		HButton button_cands = new HButton ("button_cands.png"){ x = -121, y = -367 };
		button_cands.alpha = button_back_o.alpha = 0.0f;
		button_cands.scale = button_back_o.scale = 0.0f;
		AddChild (cat_1);
		AddChild (cat_2);
		AddChild (cat_3);
		AddChild (cat_4);
		AddChild (cat_5);
		AddChild (cat_6);
		AddChild (cat_7);
		AddChild (cat_8);
		AddChild (button_back_o);
		AddChild (button_cands);
		AddChild (title);
		AddChild (scoreText);
		cat_1.data = 12;
		cat_2.data = 24;
		cat_3.data = 48;
		cat_4.data = 96;
		cat_5.data = 192;
		cat_6.data = 384;
		cat_7.data = 768;
		cat_8.data = 1536;
		List<FSprite> scoreCats = new List<FSprite> ();
		scoreCats.Add (cat_1);
		scoreCats.Add (cat_2);
		scoreCats.Add (cat_3);
		scoreCats.Add (cat_4);
		scoreCats.Add (cat_5);
		scoreCats.Add (cat_6);
		scoreCats.Add (cat_7);
		scoreCats.Add (cat_8);

		string highScoreString = Functions.LoadData ("Score");
		HLabel highScoreLabel = new HLabel ("shop_mbg_number1", highScoreString, 10) { x = scoreText.x + 64, y = scoreText.y };
		AddChild (highScoreLabel);

		// Must run before the loop below, which reads scoreTable.
		Count ();

		scoreCats.ForEach(delegate(FSprite obj)
		{
			int type = (int)obj.data;
			// Every data value from 12 to 1536 is a key of scoreTable, so the lookup finds each
			// entry.
			if(scoreTable[type] == 0){
				obj.SetElementByName(type+"_x.png");
			}
		});

		string[] names = new string[]{"大树","小木屋","帐篷","毡房","宫殿","金字塔","光之塔","圣山"};
		Color textColor = new Color32(115,115,115,byte.MaxValue);
		List<FSprite> scoreTitles = new List<FSprite> ();
		for (int i = 0; i < scoreCats.Count; i ++)
		{
			HSysLabel nameLabel = new HSysLabel (true, false, false);
			nameLabel.text = names[i];
			nameLabel.size = 34;
			nameLabel.x = scoreCats [i].x + 52;
			nameLabel.y = scoreCats [i].y + 18;
			nameLabel.textMesh.anchor = TextAnchor.MiddleLeft;
			nameLabel.color = textColor;
			AddChild (nameLabel);

			FSprite scoreTitle = new FSprite ("over_score1.png");
			scoreTitle.x = nameLabel.x + 32;
			scoreTitle.y = nameLabel.y - 42;
			scoreTitles.Add (scoreTitle);
			HExtraLabel scoreLabel = new HExtraLabel ("over_iconaddnumber", "0", 10) { x = scoreTitle.x + 32, y = scoreTitle.y };
			scoreLabels.Add (scoreLabel);
		}
		scoreTitles.ForEach(delegate(FSprite obj)
		{
			AddChild(obj);});

		// Depends on scoreTable enumerating keys in insertion order: keys 3 and 6 sit at indices 0
		// and 1, so index 2 is 12 and index 9 is 1536, matching the order of scoreLabels.
		int index = 2;
		int jump = 1;
		scoreLabels.ForEach(delegate(HExtraLabel obj)
		{
			if(scoreTable.ElementAt(index).Value != 0){
				// intProp drives HExtraLabel.wantedValue, so each change in the counted number
				// plays the score sound.
				Go.to(obj, 0.3f, new GoTweenConfig().intProp("wantedValue", scoreTable.ElementAt(index).Value)
				    .setDelay (jump * 0.3f));
				// jump grows only for animated labels, so the delays leave no gaps: if only 12 and
				// 48 scored, their tweens start at 0.3 s and 0.6 s and the total at 0.9 s.
				jump++;
			}
			AddChild(obj);
			index++;
		});

		HExtraLabel totalScoreLabel = new HExtraLabel ("over_iconadd2_number", "0", 10) { x = -71, y = -247 };
		AddChild (totalScoreLabel);
		// finalIntScore is a long but is cast to int for the tween target.
		Go.to (totalScoreLabel, 1.0f,
		       new GoTweenConfig ().intProp ("wantedValue", (int)finalIntScore).setDelay (jump * 0.3f).onComplete (delegate(AbstractGoTween obj) {
			if (newHighScore) {
				over_bestscore.scale = 0;
				AddChild (over_bestscore);
				Go.to (over_bestscore, 0.75f, new GoTweenConfig ().floatProp ("scale", 1).setEaseType(GoEaseType.ElasticOut));
				FSoundManager.PlaySound("tada");
			}
			// Both buttons sit at scale 0 until this fade starts; button_cands is scaled up only
			// when reviews are enabled, though it still fades in.
			Go.to (button_back_o, 0.75f, new GoTweenConfig ().floatProp ("alpha", 1).setDelay(0.25f).onStart (delegate(AbstractGoTween obj2) {
				button_back_o.scale = 1;
				if (Functions_Native.isReviewEnable()) {
					button_cands.scale = 1;
				}
			}));

			Go.to (button_cands, 0.75f, new GoTweenConfig ().floatProp ("alpha", 1).setDelay(0.25f));
		}));

		FSprite scoreName = new FSprite ("over_score2.png");
		scoreName.y = totalScoreLabel.y - 10;
		scoreName.x = totalScoreLabel.x - 56;
		AddChild (scoreName);

		// Removes the sheet, reloads Game with no arguments, then asks for a full-screen ad.
		button_back_o.SignalRelease += delegate(FButton button) {
			RemoveFromContainer();
			Core.instance.GoToPage(typeof(Game), null);
			Functions_Native.ShowFullScreenAD();
		};
		button_cands.SignalRelease += delegate(FButton button) {
			// After the first press the share button stops taking touches.
			button_cands.DisableSingleTouch();
			Functions_Native.Share();
		};

		button_back_o.x = 0;
	}

	/// <summary>
	/// Each archive value maps through ranks to 3^rank points: 12 has rank 3 and is worth 27, so
	/// two 12s and one 3 give a total of 57, with scoreTable[12] = 54 and scoreTable[3] = 3.
	/// </summary>
	private void Count ()
	{
		Dictionary<int, int> ranks = new Dictionary<int, int>() {
			{3, 1},
			{6, 2},
			{12, 3},
			{24, 4},
			{48, 5},
			{96, 6},
			{192, 7},
			{384, 8},
			{768, 9},
			{1536, 10},
		};

		scoreTable = new Dictionary<int, int>() {
			{3,0},
			{6,0},
			{12,0},
			{24,0},
			{48,0},
			{96,0},
			{192,0},
			{384,0},
			{768,0},
			{1536,0}
		};

		string s = Functions.LoadData ("archive");
		List<System.Object> archive = Json.Deserialize (s) as List<System.Object>;
		// The last archive element is dropped before scoring.
		archive.RemoveAt (archive.Count - 1);
		long score = 0;
		for (int i = 0; i < archive.Count; i++) {
			// 1 and 2 are skipped; any value not among the keys of ranks throws KeyNotFoundException.
			int num = Convert.ToInt32 (archive [i]);
			if(num == 1 || num == 2){
				continue;
			}
			int rank = ranks [num];
			double worth = System.Math.Pow (3.0, rank);
			score += (int)worth;
			scoreTable[num] = scoreTable[num] + (int)worth;
		}
		finalIntScore = score;
		string highScoreString = Functions.LoadData ("Score");
		// Throws if "Score" is not numeric.
		long highScore = Convert.ToInt64 (highScoreString);
		_oldScoreForReviewCheck = highScore;
		// Only a strictly higher score is saved and flagged; a tie leaves newHighScore false.
		if (score > highScore) {
			newHighScore = true;
			Functions.SaveData("Score", score.ToString());
		}
		// Reports the score whether or not it beat the saved one, then deletes the archive.
		Functions_Native.ReportScore (score.ToString(), "info.garrenia.qhtwz.score");
		Functions.deleteData ("archive");
	}

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage (); // Not needed but to be safe if I change my inheritance later
		
		// Slides from the constructor's y of screen height down to 0 with a BackOut ease.
		Go.to (this, 0.5f, new GoTweenConfig().setDelay (0.01f).floatProp("y", 0).setEaseType (GoEaseType.BackOut));
	}

	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage (); // Not needed but to be safe if I change my inheritance later
		maskLayer.RemoveFromContainer(); // Remove the previouslly created mask layer off the stage.
	}
}
