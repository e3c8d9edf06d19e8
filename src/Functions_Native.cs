using UnityEngine;

public class Functions_Native
{
	public Functions_Native ()
	{
	}

	#region Method
	public static void GCAuth ()
	{
#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("GameCenterLogin");
		JC.Dispose ();
#endif
	}

	public static void ShowLeaderboard (string catalog)
	{
#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("ShowLeaderboard", catalog);
		JC.Dispose ();
#endif
	}

	public static void ReportScore (string score, string catalog)
	{
#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("ReportScoreCatalog", score, catalog);
		JC.Dispose ();
#endif
	}
	public static bool IsMoregameEnable ()
	{
#if UNITY_IPHONE
		return true;
#else
		return false;
#endif
	}
	public static bool IsOfferWallsEnabled ()
	{
		#if UNITY_EDITOR
		return false;
		#else
		if (Debug.isDebugBuild)
			return false;
		return false;
		#endif

	}
	public static void Moregame ()
	{
#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("ShowMoreGame");
		JC.Dispose ();
#else
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("ShowMoreGame");
		}
#endif
	}

	public static void InitTracker ()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("InitGoogleAnalytics");
		JC.Dispose ();
		#endif
	}

	public static void ShowAD()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("ShowBannerAD");
		JC.Dispose ();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper"))
		{
			JC.CallStatic ("ShowBannerAD");
		}
		#endif
	}

	public static void HideAD()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("HideBannerAD");
		JC.Dispose ();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper"))
		{
			JC.CallStatic ("HideBannerAD");
		}
		#endif
	}

	public static void Purchase (string id)
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("Purchase", id);
		JC.Dispose ();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper"))
		{
			JC.CallStatic ("Purchase", id);
		}
		#endif
	}
	

	public static void Restore ()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("Restore");
		JC.Dispose ();
		#endif
	}
	
	public static void Share()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		JC.CallStatic ("Share");
		JC.Dispose ();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("Share");
		}
		#endif
	}

	public static void ClearBadgeNumber()
	{
		#if UNITY_IPHONE && !UNITY_EDITOR
		AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper");
		JC.CallStatic("ClearBadgeNumber");
		JC.Dispose();
		#endif
	}

	public static bool isReviewEnable()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		bool flag = JC.CallStatic<bool> ("IsRateEnable");
		JC.Dispose ();
		return flag;
		#else
		return false;
		#endif
	}

	public static void Review()
	{
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("Review");
		}
	}

	public static void ShowOfferWall (string val)
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper");
		JC.CallStatic("ShowOfferWall", val);
		JC.Dispose ();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("ShowOfferWall");
		}
		#endif
	}

	public static void ShowExchange()
	{
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("ShowExchange");
		}
	}

	public static string OfferWallList ()
	{
		if (Debug.isDebugBuild)
			return "a,b,c,d,";
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass ("cn.pridelio.Wrapper");
		string str =  JC.CallStatic<string> ("OfferWallList");
		JC.Dispose ();
		return str;
		#else
		return "a,";
		#endif
	}

	public static void ShowFullScreenAD ()
	{
		if (Debug.isDebugBuild)
			return;
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper");
		JC.CallStatic ("ShowFullscreenAD");
		JC.Dispose();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic ("ShowFullscreenAD");
		}
		#endif
	}

	public static void Exit()
	{
		#if UNITY_IPHONE
		AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper");
		JC.CallStatic("Exit");
		JC.Dispose();
		#else
		using (AndroidJavaClass JC = new AndroidJavaClass("cn.pridelio.Wrapper"))
		{
			JC.CallStatic("Exit");
		}
		#endif
	}
	#endregion

}
