/*
 * Plays a seven-frame sprite flash: Play shows frame 1 and Redraw advances it, hiding the sprite
 * after frame 7.
 */
using UnityEngine;


public class Spark : FContainer
{
	private FSprite sprite;
	private bool isPlay;
	private int index = 1;

	public Spark ()
	{
		sprite = new FSprite ("main_nowfx1.png");
		sprite.isVisible = false;
		sprite.scale = 1f;
		sprite.alpha = 0.8f;
		AddChild (sprite);
	}

	public override void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
	{
		base.Redraw (shouldForceDirty, shouldUpdateDepth);
		// Advances only on even frame counts; six steps reach frame 7 and the next even frame
		// hides it.
		if (isPlay && Time.frameCount % 2 == 0) {
			if (index == 7) {
				isPlay = false;
				sprite.isVisible = false;
			} else {
				index++;
				sprite.SetElementByName ("main_nowfx" + index + ".png");
			}
		}
	}

	public void Play ()
	{
		index = 1;
		sprite.SetElementByName ("main_nowfx1.png");
		sprite.isVisible = true;
		isPlay = true;
	}
}
