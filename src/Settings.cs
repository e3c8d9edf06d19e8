/*
 * Holds global static settings set once by the static constructor: a list of 22 help strings in
 * the order added, and the flags and values below, with span at 60 and Unlimited, isCatCapInit and
 * debug all false.
 */
using System.Collections.Generic;
using UnityEngine;

public class Settings
{
	public static List<string> helpTexts;
	public static bool Unlimited; //调试模式 无限步数
	public static int span;
	public static bool isCatCapInit;
	public static bool debug;

	static Settings() {
		List<string> tmp = new List<string>();
		tmp.Add("向任意方向滑动屏幕继续");
		tmp.Add("这是水滴和种子");
		tmp.Add("向任意方向滑动屏幕来移动他们");
		tmp.Add("滑动屏幕，所有的元素都会被移动");
		tmp.Add("利用边缘把水滴和种子移动到一起");
		tmp.Add("做得好！");
		tmp.Add("新的元素会在你移动之后出现");
		tmp.Add("两个小草可以合成一个灌木");
		tmp.Add("太棒了！");
		tmp.Add("继续滑动来合成更多的元素吧");
		tmp.Add("小草之后的任意两个相同元素都可以合成");
		tmp.Add("合成一棵大树吧！");
		tmp.Add("你成功了！");
		tmp.Add("水滴只能与种子合成");
		tmp.Add("种子也只能与水滴合成");
		tmp.Add("试试两棵大树能合成什么");
		tmp.Add("好了，你都学会了，继续吧！");
		tmp.Add("滑动屏幕继续");
		tmp.Add("继续合成更高级的建筑吧");
		tmp.Add("合成终极建筑会发生什么呢？");
		tmp.Add("上面的提示框会显示下一个出现在地面上的元素");
		tmp.Add("没地方继续合成的话，游戏就结束了");
		helpTexts = tmp;
		Unlimited = false;
		span = 60;
		isCatCapInit = false;
		debug = false;
	}
}
