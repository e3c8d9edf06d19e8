/*
 * Runs one board of a 4x4 merge game on a Futile container: cards sit in a grid, a single-finger
 * swipe slides every movable card one cell, and neighbouring cards whose tags pair up combine into
 * a higher tag. A gesture goes from HandleSingleTouchBegan, which checks for game over and
 * remaining steps, to HandleSingleTouchMoved. That handler fixes a direction and drags cards
 * through Move and CheckCollide. HandleSingleTouchEnded then either snaps the cards back or
 * commits with Mix, ChangePositions and ResortCardMap, spawns a card with Next and rolls the
 * following one with NextPreview. The board and the previewed tag are kept under the "archive" key
 * as a 17-entry JSON array written by Save and read by Init and NextPreview, while a second
 * constructor runs a scripted tutorial whose progress lives in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Game : FContainer, FSingleTouchableInterface {
		/// <summary>
		/// Number of cards placed on a new board; the other cells of the 16 start empty.
		/// </summary>
		private const int initNumber = 9;
		/// <summary>
		/// Stays true until CheckGameOver finds an empty cell or a mixable neighbour pair.
		/// </summary>
		private bool isGameOver = true;
		/// <summary>
		/// Indexed [row][column], that is [py][px]; a null entry is an empty cell. ResortCardMap
		/// replaces the whole array after each committed swipe.
		/// </summary>
		private Card[][] cards;
		/// <summary>
		/// Home rectangle of each cell in the same [row][column] order; cards are snapped and
		/// tweened to these x/y values.
		/// </summary>
		private Rect[][] rects;
		public TopBar menu;
		private FSprite cloud1, cloud2;
		private FSprite tip;

		private bool _isTutorial = false;
		/// <summary>
		/// Tutorial stage; it selects the help text, which tags Next spawns and which gesture or
		/// merge moves the tutorial on.
		/// </summary>
		private int step = 0;
		private HSysLabel text1, text2;
		/// <summary>
		/// Overlay added at tutorial stage 4 and faded out and removed at stage 5.
		/// </summary>
		private FSprite temp;

		/// <summary>
		/// Normal game: backgrounds, clouds, hint sprite and top bar come first, then Init builds
		/// or restores the board, and touch input is only enabled from inside Init.
		/// </summary>
		public Game()
		{
				this.AddChild(new FSprite("map_bg2.png"));
				this.AddChild(new FSprite("map_bg1.png"));
				AddCloud();
				AddTip();
				AddMenu();
				Init();
		}

		/// <summary>
		/// Tutorial game: a saved board is deleted, so when the tutorial ends NextPreview rolls a
		/// fresh tag instead of restoring one. Only the cell rectangles are built here; cards
		/// appear as NextTutorial and Next add them, and the top bar and hint are added when the
		/// tutorial ends.
		/// </summary>
		public Game(bool isTutorial)
		{
				if (Functions.hasKey("archive")) {
						Functions.deleteData("archive");
				}

				_isTutorial = isTutorial;
				this.EnableSingleTouch();
				this.AddChild(new FSprite("map_bg2.png"));
				this.AddChild(new FSprite("map_bg1.png"));
				AddCloud();

				cards = new Card[4][];
				rects = new Rect[4][];
				for (int i = 0; i < 4; i++) {
						cards [i] = new Card[4];
						rects [i] = new Rect[4];
						for (int j = 0; j < 4; j++) {
								// Cells are 128 px square and symmetric about the origin: column 0
								// is at x = -192 and column 3 at x = 192, and rows run the same
								// way along y.
								float x = j * 128 - 192;
								float y = i * 128 - 192;
								rects [i] [j] = new Rect (x, y, 128, 128);
						}
				}

				text1 = new HSysLabel (true, false, false);
				// Shows helpTexts[0]; NextTutorial replaces it as step advances.
				text1.text = Settings.helpTexts [step];
				text1.size = 30;
				text1.y += 384;
				this.AddChild (text1);

				text2 = new HSysLabel (true, false, false);
				text2.text = String.Empty;
				text2.size = 30;
				// Mirrors the first label's y across the centre, so the two labels sit at equal
				// distances above and below it.
				text2.y = text1.y * -1;
				this.AddChild (text2);
		}

		private void AddCloud()
		{
				cloud1 = new FSprite("fx_cl1");
				cloud2 = new FSprite("fx_cl2");
				// The two cloud sprites start side by side so Update can scroll them as one
				// continuous strip.
				cloud2.x += cloud2.width;
				cloud1.alpha = cloud2.alpha = 0.3f;
				this.AddChild(cloud1);
				this.AddChild(cloud2);
				// Update runs every frame until HandleRemovedFromStage removes the listener.
				this.ListenForUpdate(this.Update);
		}

		/// <summary>
		/// Scrolls the clouds one pixel per frame and, on every 420th frame, cross-fades the hint
		/// sprite to the next of its four images.
		/// </summary>
		private void Update()
		{
				cloud1.x -= 1;
				cloud2.x -= 1;
				// Once a cloud has moved a full width off to the left it jumps to one width on the
				// right, behind the other cloud.
				if (cloud1.x <= cloud1.width * -1) {
						cloud1.x = cloud1.width;
				}
				if (cloud2.x <= cloud2.width * -1) {
						cloud2.x = cloud2.width;
				}
				if (null != tip) {
						if (UnityEngine.Time.frameCount % 420 == 0) {
								// Skips this cycle while the previous cross-fade is still running,
								// so the tweens do not stack.
								if (Go.tweensWithTarget (tip, false).Count != 0) {
										return;
								}
								// The image number lives in tip.data and wraps from 4 back to 1:
								// 1, 2, 3, 4, 1 and so on.
								int number = Convert.ToInt16 (tip.data) + 1;
								if (number > 4) {
										number = 1;
								}
								tip.data = number;
								// Fades out over 0.25 s, swaps the image while it is invisible,
								// then fades back in over another 0.25 s.
								Go.to (tip, 0.25f, new GoTweenConfig ().floatProp ("alpha", 0).onComplete (obj => {
										tip.SetElementByName ("map_tip" + number + ".png");
										Go.to (tip, 0.25f, new GoTweenConfig ().floatProp ("alpha", 1));
								}));
						}
				}
		}

		private void AddMenu()
		{
				menu = new TopBar();
				this.AddChild(menu);
				// Places the bar 83 px below the top edge, nudged 6 px to the right.
				menu.y = Futile.screen.halfHeight - 83;
				menu.x += 6;
		}

		private void AddTip()
		{
				tip = new FSprite("map_tip1.png");
				tip.data = 1;
				// Rests the hint 14 px above the bottom edge of the screen.
				tip.y = -Futile.screen.halfHeight + tip.height / 2 + 14;
				this.AddChild(tip);
		}

		/// <summary>
		/// Spends one step after a committed move, unless Settings.Unlimited is set. The first time
		/// the count drops below GM.MaxStep the current time is stored under "Timer"; an existing
		/// value is left alone.
		/// </summary>
		private void UseStep()
		{
				if (Settings.Unlimited) {
						return;
				}
				GM.UseStep ();
				menu.UpdateStep ();

				if (GM.Step < GM.MaxStep) {
						if (!PlayerPrefs.HasKey ("Timer")) {
								PlayerPrefs.SetString ("Timer", DateTime.Now.ToString ());
						}
				}
		}

		public override void HandleAddedToStage()
		{
				base.HandleAddedToStage();
				FSoundManager.PlayMusic("bgmusic"); 
		}

		/// <summary>
		/// Tears down what the scene registered: touch input, hint tweens, the per-frame Update and
		/// the music.
		/// </summary>
		public override void HandleRemovedFromStage()
		{
				base.HandleRemovedFromStage();
				this.DisableSingleTouch();
				Go.killAllTweensWithTarget(tip);
				this.RemoveListenForUpdate();
				FSoundManager.StopMusic();
		}

		/// <summary>
		/// Moves the tutorial forward one stage and shows that stage's text. Steps 6, 9 and 13 are
		/// not incremented here because the blocks below or Mix advance them. The blocks run in
		/// order, and those that change step at once (2, 6 and 9) land on a value with no later
		/// block, so one call never runs two stages.
		/// </summary>
		private void NextTutorial()
		{
				if (step != 6 &&
						step != 9 &&
						step != 13) {
						step++;
				}

				// Cross-fades text1 to the text for the current step, which is read only when the
				// fade-out completes.
				Action fade = () => {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[step];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));
				};

				// Stage 1 places a tag 1 card and a tag 2 card diagonally apart at cells (1,1) and
				// (2,2), pops them in from scale 0, and fills both labels.
				if (step == 1) {
						Card card1 = new Card("element");
						card1.px = 1;
						card1.py = 1;
						card1.tag = 1;
						card1.sprite.SetElementByName(card1.tag + ".png");
						card1.SetPosition(new Vector2(rects[1][1].x, rects[1][1].y));
						card1.scale = 0;
						this.AddChild(card1);
						Card card2 = new Card("element");
						card2.px = 2;
						card2.py = 2;
						card2.tag = 2;
						card2.sprite.SetElementByName(card2.tag + ".png");
						card2.SetPosition(new Vector2(rects[2][2].x, rects[2][2].y));
						card2.scale = 0;
						this.AddChild(card2);
						cards[1][1] = card1;
						cards[2][2] = card2;
						Go.to(card1, 0.5f, new GoTweenConfig().floatProp("scale", 1).setEaseType(GoEaseType.BackOut));
						Go.to(card2, 0.5f, new GoTweenConfig().floatProp("scale", 1).setEaseType(GoEaseType.BackOut));

						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[1];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));

						Go.to(text2, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text2.text = Settings.helpTexts[2];
								Go.to(text2, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));

				}

				// Stage 2 jumps straight to 3, showing helpTexts[3] and fading text2 out;
				// text2.data is set to 1 once that fade ends.
				if (step == 2) {
						step = 3;
						fade();
						Go.to(text2, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text2.data = 1;
						}));
				}

				// Stage 4 covers the board with the overlay; a merge in Mix then calls this method
				// again, moving to 5.
				if (step == 4) {
						fade();
						temp = new FSprite("map_bg0.png");
						this.AddChild(temp);
				}

				// step becomes 6 only when this fade-out finishes, and the touch-end handler
				// returns early at 5, so touches made before then do not move the tutorial.
				if (step == 5) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[5];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));

								step++;
						}));

						Go.to(temp, 0.2f, new GoTweenConfig().floatProp("alpha", 0).onComplete(obj => {
								temp.RemoveFromContainer();
						}));
				}

				// Shows helpTexts[6] and moves to 7; at 7 every touch end drops a tag 3 card
				// through Next.
				if (step == 6) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[6];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));

						step++;
				}

				// At 8 the next merge in Mix moves step to 9 without calling this method; that
				// same touch end then calls here, which shows helpTexts[8] and moves to 10.
				if (step == 8) {
					Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
						text1.text = Settings.helpTexts[7];
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
					}));
				}

				if (step == 9) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[8];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));
						step++;
				}

				// Stage 11 is reached from a touch end at 10 and shows helpTexts[9]; the next
				// touch end moves to 12.
				if (step == 11) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[9];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));
				}

				// While at 12, Next spawns tag 3 cards and touch ends wait; a merge makes Mix call
				// here, moving to 13.
				if (step == 12) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[10];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));
				}

				// At 13, Mix moves to 14 only when a merge produces a 12; that touch end then
				// calls here and moves on to 15.
				if (step == 13) {
					Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
						text1.text = Settings.helpTexts[11];
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
					}));
				}

				if (step == 15) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[12];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));
				}

				if (step == 16) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts[13];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));

						// text2 is set at once and fades in after a 0.2 s delay, alongside text1's
						// swap.
						text2.text = Settings.helpTexts [14];
						Go.to(text2, 0.2f, new GoTweenConfig().colorProp("color", Color.white).setDelay(0.2f));
				}

				if (step == 18) {
						Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.clear).onComplete(obj => {
								text1.text = Settings.helpTexts [16];
								Go.to(text1, 0.2f, new GoTweenConfig().colorProp("color", Color.white));
						}));

						Go.to(text2, 0.2f, new GoTweenConfig().colorProp("color", Color.clear));
				}

				// Final stage: the labels go, _isTutorial is cleared so later swipes play
				// normally, and the top bar, hint and preview card are created.
				if (step == 19) {
						text1.RemoveFromContainer();
						text2.RemoveFromContainer();
						_isTutorial = false;
						AddMenu();
						AddTip();
						menu.alpha = 0;
						tip.alpha = 0;
						Go.to(menu, 0.2f, new GoTweenConfig().floatProp("alpha", 1));
						Go.to(tip, 0.2f, new GoTweenConfig().floatProp("alpha", 1));
						NextPreview();
						FSoundManager.PlaySound("fx_logo3");
				}
		}

		/// <summary>
		/// Builds the board from the archive when one exists, otherwise deals a new one, then
		/// creates the card sprites and the preview. Touch is enabled at once for a loaded game,
		/// and after 0.5 s for a new one while its cards pop in.
		/// </summary>
		private void Init()
		{
				int[] result = new int[16];
				bool isLoaded = false;
				if (Functions.hasKey("archive")) {
						isLoaded = true;
						string json = Functions.LoadData("archive");
						List<object> list = Json.Deserialize(json) as List<object>;
						for (int i = 0; i < 16; i++) {
								result[i] = Convert.ToInt16(list[i]);
						}
						EnableSingleTouch();
				} else {
						FSoundManager.PlaySound("fx_logo3");
						HDelay.instance.Execute(0.5f, () => {
								EnableSingleTouch();
						});

						int index = 0;
						int number = 1;

						// Random.Range with int arguments excludes the maximum, so count is 2, 3
						// or 4.
						int count = UnityEngine.Random.Range(2, 5);
						for (int i = 0; i < 2; i++) {
								// The tag 2 group must differ in size from the tag 1 group when
								// that group had 2 or 4 cards; a group of 3 may be repeated.
								// Example: 2 then 4 gives six cards, and three tag 3 cards are
								// then added.
								if (i == 1) {
										if (count == 2 || count == 4) {
												int _count = 0;
												do {
														_count = UnityEngine.Random.Range(2, 5);
												} while(_count == count);

												count = _count;
										}
								}

								for (int j = 0; j < count; j ++) {
										result[index++] = number;
								}

								number++;
						}

						// Tops up to initNumber cards with tag 3; i and index advance together, so
						// cells 9 to 15 stay 0, which means empty.
						for (int i = index; i < initNumber; i++) {
								result[index++] = 3;
						}

						// All 16 values, empties included, are passed through
						// Functions.RandomizeArray before being laid out row by row.
						result = Functions.RandomizeArray(result);
				}
				Debug.Log (Json.Serialize (result));

				int cnt = 0;
				cards = new Card[4][];
				rects = new Rect[4][];
				for (int i = 0; i < 4; i++) {
						cards [i] = new Card[4];
						rects [i] = new Rect[4];
						for (int j = 0; j < 4; j++) {
							int val = result [cnt++];
							float x = j * 128 - 192;
							float y = i * 128 - 192;
							rects [i] [j] = new Rect (x, y, 128, 128);
							Core.instance.DrawRect (rects [i] [j]);

							if (val != 0) {
									Card card = new Card("element");
									// With a 128 px sprite this is j * 128 - 192, the same x as
									// rects[i][j].
									card.x = j * card.sprite.width - (2 * card.sprite.width / 2 + card.sprite.width / 2);
									card.y = i * card.sprite.height - (2 * card.sprite.height / 2 + card.sprite.height / 2);
									card.px = j;
									card.py = i;
									card.tag = val;
									card.sprite.SetElementByName(card.tag + ".png");
									// vx/vy hold the card's resting position and are kept level
									// with its home cell by the movement code.
									card.vx = card.x;
									card.vy = card.y;
									this.AddChild(card);
									// Only a new board animates; restored cards appear at full
									// size.
									if (!isLoaded) {
											card.scale = 0;
											Go.to (card, 0.5f, new GoTweenConfig ().floatProp ("scale", 1).setEaseType (GoEaseType.BackOut));
									}
									cards [i] [j] = card;
							}
						}
				}
				NextPreview ();

				// A newly dealt board is saved at once; a loaded one is already stored.
				if (!Functions.hasKey("archive")) {
						Save ();
				}
		}

		/// <summary>
		/// Created on the first NextPreview call and kept in the top bar; its tag is what the next
		/// spawned card receives outside the tutorial.
		/// </summary>
		private Card nextPreview = null;
		Spark spark;
		/// <summary>
		/// Chooses the tag of the next card to spawn and shows it in the top bar. On the first call
		/// it builds the preview and spark and, when an archive exists, restores entry 16 and
		/// returns without rolling or animating.
		/// </summary>
		private void NextPreview()
		{
				if (null == nextPreview) {
						spark = new Spark ();
						menu.AddChild (spark);

						nextPreview = new Card ("element");
						nextPreview.x -= 4;
						nextPreview.y -= 4;
						menu.AddChild (nextPreview);
						spark.x = nextPreview.x;
						spark.y = nextPreview.y;

						if (Functions.hasKey ("archive")) {
								string json = Functions.LoadData ("archive");
								List<object> list = Json.Deserialize (json) as List<object>;
								int val = Convert.ToInt16 (list [16]);
								nextPreview.tag = val;
								nextPreview.sprite.SetElementByName (val + "_s.png");
								return;
						}
				}
				// Counts the tag 1 and tag 2 cards on the board to bias the roll.
				int fruitCount = 0;
				int coinCount = 0;
				for (int i = 0; i < 4; i ++) {
						for (int j = 0; j < 4; j ++) {
								Card target = cards[i][j];
								if (null != target) {
										if (target.tag == 1) {
												fruitCount++;
										} else if (target.tag == 2) {
												coinCount++;
										}
								}
						}
				}

				// Rolls 1, 2 or 3. With three or more of both tags the preview is forced to 3;
				// with three or more of only one of them, check rerolls until the result differs
				// from that tag. Example: four tag 1 cards and one tag 2 card give 2 or 3, never
				// 1.
				int rnd = UnityEngine.Random.Range(1, 4);
				Action check = () => {
						int val = 0;
						do {
								val = UnityEngine.Random.Range(1, 4);
						} while (val == rnd);
						rnd = val;
				};

				bool overFruit = false;
				bool overCoin = false;
				if (fruitCount >= 3)
						overFruit = true;
				if (coinCount >= 3)
						overCoin = true;

				if (overFruit && overCoin) {
						rnd = 3;
				} else if (overFruit) {
						rnd = 1;
						check ();
				} else if (overCoin) {
						rnd = 2;
						check ();
				}
				nextPreview.tag = rnd;
				nextPreview.sprite.SetElementByName(rnd + "_s.png");
				// Two ping-pong iterations scale the preview up to 1.4 and back while the spark
				// plays.
				Go.to (nextPreview, 0.1f, new GoTweenConfig ().floatProp ("scale", 1.4f).setIterations (2, GoLoopType.PingPong));
				spark.Play ();
		}

		/// <summary>
		/// Spawns one card after a committed swipe and reports whether a cell was found. It prefers
		/// empty cells on the edge the cards moved away from: row 0 after "up", column 0 after
		/// "right", and row or column 3 after "down" or "left".
		/// </summary>
		private bool Next()
		{
				int _py = 3;
				int _px = 3;
				if (direction == "up") {
						_py = 0;
				} else if (direction == "right") {
						_px = 0;
				}

				List<Int1x1> list = new List<Int1x1>();
				if (direction == "up" || direction == "down") {
						for (int j = 0; j < 4; j++) {
								if (cards [_py] [j] == null) {
										Int1x1 data = new Int1x1 ();
										data.x = j;
										data.y = _py;
										list.Add(data);
								}
						}
				} else if (direction == "left" || direction == "right") {
						for (int i = 0; i < 4; i++) {
								if (cards [i] [_px] == null) {
									Int1x1 data = new Int1x1 ();
									data.x = _px;
									data.y = i;
									list.Add(data);
								}
						}
				}

				// If that edge is full, any empty cell on the board is used; with none at all, no
				// card is added and false is returned.
				bool _isOuter = (list.Count == 0);
				if (_isOuter) {
						for (int i = 0; i < 4; i ++) {
								for (int j = 0; j < 4; j ++) {
										if (cards[i][j] == null) {
												Int1x1 data = new Int1x1();
												data.x = j;
												data.y = i;
												list.Add(data);
										}
								}
						}
				}

				if (list.Count == 0) {
						Debug.LogWarning ("NO PLACE TO FILL");
						return false;
				}

				int rnd = UnityEngine.Random.Range(0, list.Count);
				Int1x1 target = list[rnd];
				Vector2 pos = Vector2.one;
				pos.x = rects[target.y][target.x].x;
				pos.y = rects[target.y][target.x].y;

				int px = target.x;
				int py = target.y;
				Card card = new Card("element");
				card.px = px;
				card.py = py;
				card.y = Futile.screen.halfHeight;

				// Tutorial stages 7, 12 and 16 spawn fixed tags: 3 by default, and at 16 three tag
				// 1 cards, then three tag 2 cards, then 3 again.
				if (_isTutorial && (step == 7 ||
						step == 12 ||
						step == 16)) {
						card.tag = 3;

						if (step == 12) {
							_tutorialCount1++;
						}

						if (step == 16) {
							if (_tutorialCountCard1 < 3) {
								_tutorialCountCard1++;
								card.tag = 1;
							} else if (_tutorialCountCard2 < 3) {
								_tutorialCountCard2++;
								card.tag = 2;
							}
						}
				} else {
					// Outside those stages the spawn takes the preview's tag, or 24 when
					// Settings.debug is set.
					card.tag = nextPreview.tag;

					if (Settings.debug) {
							card.tag = 24;
					}
				}

				card.sprite.SetElementByName(card.tag + ".png");
				card.SetPosition(pos);
				card.vx = card.x;
				card.vy = card.y;
				card.scale = 0;
				this.AddChild(card);
				// Stored at the card's own py/px, matching how ResortCardMap indexes the grid.
				cards[py][px] = card;

				Go.to (card, 0.5f, new GoTweenConfig().setId (100).floatProp ("scale", 1).setEaseType (GoEaseType.BackOut));
				return true;
		}

		/// <summary>
		/// Runs the collision test for each card still allowed to move. Move calls this on every
		/// drag event, so a card that stops can in turn stop the one behind it on a later event.
		/// </summary>
		private void CheckCollide()
		{
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (card != null && card.isMovable) {
										CheckCollide_Handler(card);
								}
						}
				}
		}

		/// <summary>
		/// Looks at the neighbour the card is moving into, where "up" means the next row (py + 1).
		/// An index past the board throws and is swallowed, leaving target null.
		/// </summary>
		private void CheckCollide_Handler(Card source)
		{
				Card target = null;
				try {
						if (direction == "up") {
							target = cards[source.py + 1][source.px];
						} else if (direction == "left") {
							target = cards[source.py][source.px - 1];
						} else if (direction == "down") {
							target = cards[source.py - 1][source.px];
						} else {
							target = cards[source.py][source.px + 1];
						}
				} catch (System.Exception) {
				}

				if (null == target) return;
				if (source == target) return;

				if (source.rect.CheckIntersect(target.rect)) {
						// An unmixable neighbour blocks the card: it stays stopped for the rest of
						// the gesture and tweens back to its home cell.
						if (!CheckMixable(source, target)) {
								source.isMovable = false;
								source.vx = rects[source.py][source.px].x;
								source.vy = rects[source.py][source.px].y;
								Go.to(source, 0.35f, new GoTweenConfig().floatProp("x", rects[source.py][source.px].x).floatProp("y", rects[source.py][source.px].y).setEaseType(GoEaseType.CircOut));
						} else {
								// A mixable pair is flagged for Mix, and the target fades and
								// shrinks as the drag lengthens. Example: at distance 64, alpha =
								// 1.2 - 64/127 ≈ 0.70 and scale = 1 - 64/300 ≈ 0.79.
								source.isSource = true;
								target.isTarget = true;
								source.MoveToFront();

								target.alpha = 1.2f - Mathf.Abs(distance) / 127;
								target.scale = 1 - (Mathf.Abs(distance) / 300);
						}
				}
		}

		/// <summary>
		/// Applies one drag delta to every movable card along the gesture's axis, keeping each card
		/// between its home cell and one cell further on.
		/// </summary>
		private void Move(FTouch touch)
		{
				// Keeps distance on the drag's side: a delta that would take it to 128 or beyond
				// is ignored, and so is a backward delta once it is already behind the start.
				if (direction == "up") {
						if (distance + touch.deltaPosition.y >= 128 && touch.deltaPosition.y > 0) {
				    		return;
						}
						if (distance < 0 && touch.deltaPosition.y < 0) {
					    	return;
						}
				} else if (direction == "down") {
						if (distance + touch.deltaPosition.y <= -128 && touch.deltaPosition.y < 0) {
				    		return;
						}
						if (distance > 0 && touch.deltaPosition.y > 0) {
					    	return;
						}
				} else if (direction == "left") {
						if (distance + touch.deltaPosition.x <= -128 && touch.deltaPosition.x < 0) {
				    		return;
						}
						if (distance > 0 && touch.deltaPosition.x > 0) {
					    	return;
						}
				} else if (direction == "right") {
						if (distance + touch.deltaPosition.x >= 128 && touch.deltaPosition.x > 0) {
				    		return;
						}
						if (distance < 0 && touch.deltaPosition.x < 0) {
					    	return;
						}
				}

				CheckCollide();

				// Each event moves cards by at most 16 px along either axis, however fast the
				// finger goes.
				float speedY = touch.deltaPosition.y;
				if (Mathf.Abs(speedY) >= 16) {
						speedY = speedY > 0 ? 16 : -16;
				}

				float speedX = touch.deltaPosition.x;
				if (Mathf.Abs(speedX) >= 16) {
						speedX = speedX > 0 ? 16 : -16;
				}

				if (direction == "up" || direction == "down") {
						distance += speedY;
				}
				if (direction == "left" || direction == "right") {
						distance += speedX;
				}

				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card) continue;
								if (direction == "up" || direction == "down") {
										if (card.isMovable) {
												Go.killAllTweensWithTarget (card);
												card.y += speedY;
												card.vy += speedY;
												if (direction == "down") {
														// Example moving down with a home y of 64 and a 128
														// px sprite: y is held within [-64, 64]. Each clamp
														// also resets vy.
														float minVal = rects [card.py] [card.px].y - (card.sprite.height);
														if (card.y < minVal) {
																card.y = minVal;
																card.vy = card.y;
														} else if (card.y > rects [card.py] [card.px].y) {
																card.y = rects [card.py] [card.px].y;
																card.vy = card.y;
														}
												} else {
														float maxVal = rects [card.py] [card.px].y + (card.sprite.height);
														if (card.y > maxVal) {
																card.y = maxVal;
																card.vy = card.y;
														} else if (card.y < rects [card.py] [card.px].y) {
																card.y = rects [card.py] [card.px].y;
																card.vy = card.y;
														}
												}
										}
								} else if (direction == "left" || direction == "right") {
										if (card.isMovable) {
												Go.killAllTweensWithTarget (card);
												card.x += speedX;
												card.vx += speedX;

												if (direction == "right") {
														float maxVal = rects [card.py] [card.px].x + (card.sprite.width);
														if (card.x > maxVal) {
																card.x = maxVal;
																card.vx = card.x;
														} else if (card.x < rects [card.py] [card.px].x) {
																card.x = rects [card.py] [card.px].x;
																card.vx = card.x;
														}
												} else {
														float minVal = rects [card.py] [card.px].x - (card.sprite.width);
														if (card.x < minVal) {
																card.x = minVal;
																card.vx = card.x;
														} else if (card.x > rects [card.py] [card.px].x) {
																card.x = rects [card.py] [card.px].x;
																card.vx = card.x;
														}
												}
										}
								}
						}
				}
		}

		/// <summary>
		/// Set by CheckEdge so that edge blocking runs once per gesture; it is cleared at touch
		/// end.
		/// </summary>
		private bool isEdgeChecked = false;
		/// <summary>
		/// Stops cards that already touch the wall the swipe heads toward, for example row 3 when
		/// moving "up".
		/// </summary>
		private void CheckEdge()
		{
				isEdgeChecked = true;
				for (int i = 3; i >= 0; i--) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (card != null) {
										if (card.py == 3 && direction == "up") {
												card.isMovable = false;
										} else if (card.py == 0 && direction == "down") {
												card.isMovable = false;
										} else if (card.px == 3 && direction == "right") {
												card.isMovable = false;
										} else if (card.px == 0 && direction == "left") {
												card.isMovable = false;
										}
								}
						}
				}
		}

		/// <summary>
		/// Merge rule: a tag 1 with a tag 2 in either order, or two equal tags of 3 or more, except
		/// that two 1536 cards never merge. Any other pair, including 1 with 1, does not merge.
		/// </summary>
		private bool CheckMixable(Card source, Card target)
		{
				if (source.tag == 1 && target.tag == 2) {
						return true;
				}
				if (source.tag == 2 && target.tag == 1) {
						return true;
				}
				if (source.tag >= 3 && source.tag == target.tag) {
						if (source.tag == 1536 && target.tag == 1536) {
							return false;
						} else {
							return true;
						}
				}

				return false;
		}

		/// <summary>
		/// Clears isGameOver if the card has any mixable neighbour above, below, left or right; a
		/// neighbour past the board edge throws on indexing and is skipped.
		/// </summary>
		private void CheckGameOverHandler(Card source)
		{
				List<Card> list = new List<Card>();
				try {
						list.Add(cards[source.py + 1][source.px]);
				} catch (System.Exception) {
				}
				try {
						list.Add(cards[source.py - 1][source.px]);
				} catch (System.Exception) {
				}
				try {
						list.Add(cards[source.py][source.px + 1]);
				} catch (System.Exception) {
				}
				try {
						list.Add(cards[source.py][source.px - 1]);
				} catch (System.Exception) {
				}

				list.ForEach(obj => {
						if (obj != null) {
							if (CheckMixable(source, obj)) {
									isGameOver = false;
							}
						}
				});
		}

		/// <summary>
		/// The game is over only when no cell is empty and no card can merge with a neighbour.
		/// </summary>
		private void CheckGameOver()
		{
				isGameOver = true;
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (card == null) {
									isGameOver = false;
									return;
								}
						}
				}

				if (isGameOver) {
						for (int i = 0; i < 4; i++) {
								for (int j = 0; j < 4; j++) {
										Card card = cards[i][j];
										CheckGameOverHandler(card);
								}
						}
				}
		}

		/// <summary>
		/// Blocks input, slides the game-over banner in from the right, holds it 0.75 s, slides it
		/// out to the left, and 0.2 s later adds the Result screen to the stage.
		/// </summary>
		private void GameOver()
		{
				DisableSingleTouch();
				FSprite gameOver = new FSprite("map_gameover.png");
				gameOver.x = Futile.screen.width;
				AddChild(gameOver);
				FSoundManager.PlaySound("se_gameover");
				Go.to(gameOver, 0.5f, new GoTweenConfig().floatProp("x", 0).onComplete(obj => {
						Go.to(gameOver, 0.5f, new GoTweenConfig().setDelay(0.75f).floatProp("x", -Futile.screen.width).onComplete(obj2 => {
								HDelay.instance.Execute (0.2f, () => {
									Futile.stage.AddChild(new Result());
								});
						}));
				}));
		}

		/// <summary>
		/// Cancels a short swipe: every card's tweens stop and its position, scale, alpha and vx/vy
		/// return to its home cell.
		/// </summary>
		private void ResetPositions()
		{
			for (int i = 0; i < 4; i++) {
					for (int j = 0; j < 4; j++) {
							Card card = cards[i][j];
							if (card == null) continue;

							Go.killAllTweensWithTarget(card);
							card.scale = 1;
							card.alpha = 1;
							card.x = rects[card.py][card.px].x;
							card.y = rects[card.py][card.px].y;
							card.vx = card.x;
							card.vy = card.y;
					}
			}
		}

		private void ResetVPosition()
		{
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (card == null) continue;

								card.vx = rects[card.py][card.px].x;
								card.vy = rects[card.py][card.px].y;
						}
				}
		}

		/// <summary>
		/// Applies the merges flagged by CheckCollide_Handler: each target leaves the grid and each
		/// source takes the merged tag. Tags 1 and 2 combine into 3, and equal higher tags double,
		/// 3, 6, 12 and on up to 1536, with a sound chosen by the tier reached.
		/// </summary>
		private void Mix()
		{
				bool isMixed = false;
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card) continue;

								if (card.isTarget) {
										card.RemoveFromContainer();
										cards[i][j] = null;
								}	
								if (card.isSource) {
										if (card.tag == 1 || card.tag == 2) {
												card.tag = 3;
												FSoundManager.PlaySound("se_frutex");
										} else {
												card.tag = card.tag + card.tag;
												if (card.tag == 6 || card.tag == 12) {
														FSoundManager.PlaySound("se_tree");
												} else if (card.tag == 24) {
														FSoundManager.PlaySound("se_house");
												} else if (card.tag == 48 || card.tag == 96) {
														FSoundManager.PlaySound("se_group1");
												} else if (card.tag == 192 || card.tag == 384) {
														FSoundManager.PlaySound("se_group2");
												} else if (card.tag == 768) {
														FSoundManager.PlaySound("se_group3");
												} else if (card.tag == 1536) {
														FSoundManager.PlaySound("se_chest");
												}
										}
										card.sprite.SetElementByName(card.tag + ".png");
										card.EffectMix();

										isMixed = true;
								}
						}
				}
				// Tutorial progress driven by merges: stages 4 and 12 advance on any merge, 8
				// moves to 9, 13 moves on only when a merge makes a 12, and 16 only when a 1 and a
				// 2 combine into a 3.
				if (_isTutorial) {
					if (step == 4 && isMixed) {
						NextTutorial();
					} else if (step == 8 && isMixed) {
						step++;
					} else if (step == 12 && isMixed) {
							NextTutorial();
					} else if (step == 13) {
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card) continue;

								if (card.isSource) {
									if (card.tag == 12) {
										step++;
										return;
									}
								}
							}
						}
					} else if (step == 16) {
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card) continue;

								if (card.isSource) {
									if (card.tag == 3) {
										step++;
										return;
									}
								}
							}
						}
					}
				}
		}

		/// <summary>
		/// Moves each unblocked card one cell in the swipe direction and tweens it there. Only
		/// px/py change; ResortCardMap rebuilds the grid afterwards, so these must run in that
		/// order, after Mix has removed the merged targets.
		/// </summary>
		private void ChangePositions()
		{
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card || !card.isMovable) continue;

								var t = card.GetPosition();
								if (direction == "up") {
										card.py++;
								} else if (direction == "down") {
										card.py--;
								} else if (direction == "left") {
										card.px--;
								} else if (direction == "right") {
										card.px++;
								}

								t.y = rects[card.py][card.px].y;
								t.x = rects[card.py][card.px].x;

								Go.killAllTweensWithTarget(card);
								card.vx = t.x;
								card.vy = t.y;
								Go.to(card, 0.25f, new GoTweenConfig().floatProp("x", t.x).floatProp("y", t.y).setEaseType(GoEaseType.CircOut));

								// Records that at least one card changed cell, which gates
								// spending a step and spawning in the touch-end handler.
								isCardMovable = true;
						}
				}

				FSoundManager.PlaySound("se_drop");
		}

		/// <summary>
		/// Rebuilds the grid from each card's px/py and clears the merge flags.
		/// </summary>
		private void ResortCardMap()
		{
				Card[][] _cards = new Card[4][];
				for (int i = 0; i < 4; i++) {
						_cards [i] = new Card[4];
				}

				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (null == card) continue;
								card.isSource = false;
								card.isTarget = false;
								_cards [card.py] [card.px] = card;
						}
				}

				cards = _cards;
		}

		private int _tutorialCount1 = 0;
		private int _tutorialCountCard1 = 0;
		private int _tutorialCountCard2 = 0;
		private Vector2 startPosition;
		/// <summary>
		/// Checks for game over before each gesture. It refuses the touch by returning false when
		/// the game has ended or, outside the tutorial, when no steps are left, showing a review or
		/// out-of-step popup in the latter case.
		/// </summary>
		public bool HandleSingleTouchBegan(FTouch touch)
		{
				CheckGameOver();
				if (isGameOver) {
						GameOver ();
						return false;
				}

				if (false == _isTutorial) {
						if (GM.Step == 0) {
								if (Functions.LoadData("Reviewed") == "0" && Functions_Native.isReviewEnable ()) {
										AddChild (new Popup (TextType.ReviewOnGame));
								} else {
										AddChild (new Popup (TextType.OutOfStep));
								}
								return false;
						}
				}
				
				startPosition = touch.position;
				return true;
		}

		/// <summary>
		/// Swipe direction for the current gesture, "up", "down", "left" or "right", or null until
		/// the drag is long enough; once chosen it stays fixed.
		/// </summary>
		private string direction = null;
		/// <summary>
		/// Signed drag along the axis, positive for up and right; Move keeps its size below 128.
		/// </summary>
		private float distance = 0;
		private bool isCardMovable = false;
		/// <summary>
		/// Picks the gesture's direction from the total drag so far, then passes that event and
		/// every later one to Move.
		/// </summary>
		public void HandleSingleTouchMoved(FTouch touch)
		{
				// Start minus current, so deltaY < 0 means the finger went up and deltaX < 0 means
				// it went right.
				float deltaX = startPosition.x - touch.position.x;
				float deltaY = startPosition.y - touch.position.y;
				float dragLength = Vector2.Distance(startPosition, touch.position);

				// The angle between the drag and the horizontal, from 0 to 180 degrees. Example: a
				// straight 30 px drag upward gives deltaX = 0, an angle of 90 and deltaY = -30, so
				// it is vertical and becomes "up". The chosen axis needs more than 15 px, and at
				// zero length the division gives NaN, so neither test passes.
				float radians = (float)Math.Acos(deltaX / dragLength);
				float angle = 180 / Mathf.PI * radians;
				bool isVertical = (angle >= 45 && angle <= 135) && (deltaY > 15 || deltaY < -15);
				bool isHorizontal = (angle < 45 || angle > 135) && (deltaX > 15 || deltaX < -15);

				if (null == direction) {
						if (isVertical) {
								direction = deltaY < 0 ? "up" : "down";
								FSoundManager.PlaySound("se_click2");
						}
						if (!isVertical && isHorizontal) {
								direction = deltaX < 0 ? "right" : "left";
								FSoundManager.PlaySound("se_click2");
						}
				}

				if (null != direction) {
						if (false == isEdgeChecked) {
								CheckEdge();
						}
						Move(touch);
				}
		}

		/// <summary>
		/// Commits or cancels the gesture, then clears its state so the next touch starts fresh.
		/// </summary>
		public void HandleSingleTouchEnded(FTouch touch)
		{
				if (null == direction)
						return;

				// The drag must reach 20 px in the swipe direction to count as a move.
				bool isFarEnough = false;
				if (direction == "up" || direction == "right") {
						if (distance >= 20) {
								isFarEnough = true;
						}
				} else if (direction == "down" || direction == "left") {
						if (distance <= -20) {
								isFarEnough = true;
						}
				}

				// Returns vx/vy to the home cells, then replays five synthetic drag events so
				// collisions are checked again and movable cards advance up to 16 px each before
				// the move is decided. Move's early-return tests use the raw deltas of 16 to 80,
				// so later events can be skipped on a long drag.
				ResetVPosition();
				for (int i = 0; i < 5; i++) {
						FTouch _touch = new FTouch();
						_touch.deltaPosition.x = (i + 1) * 16;
						_touch.deltaPosition.y = (i + 1) * 16;
						if (direction == "down") _touch.deltaPosition.y *= -1;
						if (direction == "left") _touch.deltaPosition.x *= -1;
						Move(_touch);
				}

				if (isFarEnough) {
						Mix();
						ChangePositions();
						ResortCardMap();

						// Steps and spawns happen only if some card changed cell. In the tutorial,
						// stage 12 spawns until six cards have come and stage 16 until three of
						// each tag have.
						if (isCardMovable) {
							if (false == _isTutorial) {
								UseStep();
								if (Next()) {
										NextPreview();
								}
							} else {
								if (step == 12) {
										if (_tutorialCount1 < 6) {
												Next();
										}
								} else if (step == 16) {
										if (!(_tutorialCountCard1 >= 3 && _tutorialCountCard2 >= 3)) {
												Next();
										}
								}
							}
						}

						// Normal play saves after every committed swipe, whether or not anything
						// moved.
						if (false == _isTutorial) {
								Save();
						}
				} else {
						ResetPositions();
				}

				// At stage 7 every touch end spawns a card, even when the swipe was cancelled.
				if (_isTutorial && step == 7) {
						Next();
				}

				isCardMovable = false;
				distance = 0;
				direction = null;
				isEdgeChecked = false;
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								if (null != cards[i][j]) {
										cards [i] [j].isMovable = true;
										cards [i] [j].isSource = false;
										cards [i] [j].isTarget = false;
								}
						}
				}

				// Stages that wait for a merge or a running fade do not advance on a plain touch
				// end.
				if (_isTutorial) {
						if (step == 4 || step == 5 || step == 8 || step == 12 || step == 13 || step == 16)
								return;
						NextTutorial();
				}
		}

		public void HandleSingleTouchCanceled(FTouch touch)
		{
		}

		/// <summary>
		/// Writes the board as 17 integers, cells row by row with 0 for empty and then the preview
		/// tag at index 16, in the layout Init and NextPreview read back.
		/// </summary>
		private void Save()
		{
				int[] data = new int[17];

				int index = 0;
				for (int i = 0; i < 4; i++) {
						for (int j = 0; j < 4; j++) {
								Card card = cards[i][j];
								if (card == null) {
										data [index] = 0;
								} else {
										data [index] = card.tag;
								}

								index++;
						}
				}
				data [16] = nextPreview.tag;

				string json = Json.Serialize(data);
				Functions.SaveData("archive", json);
		}
}
