/*
 * Shows a number whose int setter rewrites the text and plays a score sound only when the shown
 * string changes, so tweens can drive it.
 */
using UnityEngine;

public class HExtraLabel : HLabel {

	private int _wantedValue;

	public HExtraLabel (string imageName, string text, int charNum) : base(imageName, text, charNum)
	{
	}

	public int wantedValue {
		get {
			return _wantedValue;
		}
		set {
			_wantedValue = value;
			if(text != _wantedValue.ToString()) {
				text = _wantedValue.ToString();
				FSoundManager.PlaySound("sfx_score_single");
			}
		}
	}
}
