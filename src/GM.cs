/*
 * Keeps step and max-step counts in encrypted PlayerPrefs through Functions under "Step" and
 * "Maxstep", loading or saving on each access; a mismatched entry makes LoadData return "0", read
 * here as zero.
 */
using UnityEngine;

public class GM
{	
	public static void AddStep (int number)
	{
		string str = Functions.LoadData("Step");
		int step = System.Convert.ToInt32(str);
		step += number;
		Functions.SaveData("Step", step.ToString());		
	}

	public static void UseStep ()
	{
		int val = Step - 1;
		Functions.SaveData("Step",val.ToString());
	}

	public static int Step {
		get{ return System.Convert.ToInt32(Functions.LoadData("Step")); }
		set{ Functions.SaveData("Step", value.ToString()); }
	}

	public static int MaxStep {
		get{ return System.Convert.ToInt32(Functions.LoadData("Maxstep")); }
		set{ Functions.SaveData("Maxstep", value.ToString()); }
	}
}
