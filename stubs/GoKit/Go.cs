// GoKit, the tween library: a small working replacement written from the game's calls, with only
// the members it uses. Tweens float, int and Color properties (or fields) of any object by name,
// driven each frame by the engine's loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType
{
	Linear,
	BackOut,
	CircOut,
	ElasticOut
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

public class Go : MonoBehaviour
{
	private static Go instance;
	private static List<GoTween> tweens = new List<GoTween> ();

	public static GoTween to (object target, float duration, GoTweenConfig config)
	{
		if (instance == null)
			instance = new GameObject ("GoKit").AddComponent<Go> ();
		GoTween tween = new GoTween (target, duration, config);
		tweens.Add (tween);
		return tween;
	}

	/// <summary>
	/// traverseCollections is ignored in this stub, whereas GoKit uses it to look inside tween
	/// chains and flows as well.
	/// </summary>
	public static List<GoTween> tweensWithTarget (object target, bool traverseCollections)
	{
		return tweens.FindAll (tween => tween.target == target);
	}

	public static void killAllTweensWithTarget (object target)
	{
		tweens.RemoveAll (tween => tween.target == target);
	}

	private void Update ()
	{
		foreach (GoTween tween in tweens.ToArray ()) {
			// A tween killed earlier in this frame, even by another tween's callback, stays dead.
			if (tweens.Contains (tween) && tween.Update (Time.deltaTime)) {
				tweens.Remove (tween);
				tween.Complete ();
			}
		}
	}

	private void OnDestroy ()
	{
		instance = null;
		tweens.Clear ();
	}
}

public class GoTweenConfig
{
	public List<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>> ();
	public float delay;
	public int iterations = 1;
	public GoLoopType loopType;
	public GoEaseType easeType = GoEaseType.Linear;
	public int id;
	public Action<AbstractGoTween> onStartHandler;
	public Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig floatProp (string propertyName, float endValue)
	{
		properties.Add (new KeyValuePair<string, object> (propertyName, endValue));
		return this;
	}

	public GoTweenConfig intProp (string propertyName, int endValue)
	{
		properties.Add (new KeyValuePair<string, object> (propertyName, endValue));
		return this;
	}

	public GoTweenConfig colorProp (string propertyName, Color endValue)
	{
		properties.Add (new KeyValuePair<string, object> (propertyName, endValue));
		return this;
	}

	public GoTweenConfig setDelay (float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setEaseType (GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	/// <summary>
	/// In GoKit an iteration count of -1 loops for ever; here it finishes on its first update past
	/// the delay, with the properties at their end values.
	/// </summary>
	public GoTweenConfig setIterations (int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig onStart (Action<AbstractGoTween> onStart)
	{
		onStartHandler = onStart;
		return this;
	}

	public GoTweenConfig onComplete (Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	/// <summary>
	/// The id is only stored here, whereas GoKit can find tweens by it; this stub offers no call
	/// for that.
	/// </summary>
	public GoTweenConfig setId (int id)
	{
		this.id = id;
		return this;
	}
}

/// <summary>
/// What the start and complete callbacks are handed.
/// </summary>
public abstract class AbstractGoTween
{
	public object target;
}

public class GoTween : AbstractGoTween
{
	private float duration;
	private GoTweenConfig config;
	private float elapsed;
	private object[] startValues;

	public GoTween (object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	/// <summary>
	/// Moves the tween on; true once all its iterations have run. The start values are taken when
	/// the delay is over.
	/// </summary>
	public bool Update (float deltaTime)
	{
		elapsed += deltaTime;
		if (elapsed < config.delay)
			return false;
		if (startValues == null) {
			startValues = config.properties.ConvertAll (property => GetValue (property.Key)).ToArray ();
			if (config.onStartHandler != null)
				config.onStartHandler (this);
		}
		float time = Math.Min (elapsed - config.delay, duration * config.iterations);
		int iteration = duration > 0 ? Math.Min ((int)(time / duration), config.iterations - 1) : config.iterations - 1;
		float t = duration > 0 ? (time - iteration * duration) / duration : 1;
		if (config.loopType == GoLoopType.PingPong && iteration % 2 == 1)
			t = 1 - t;
		float eased = Ease (t);
		for (int i = 0; i < startValues.Length; i++)
			SetValue (config.properties [i].Key, Lerp (startValues [i], config.properties [i].Value, eased));
		return elapsed - config.delay >= duration * config.iterations;
	}

	public void Complete ()
	{
		if (config.onCompleteHandler != null)
			config.onCompleteHandler (this);
	}

	private float Ease (float t)
	{
		switch (config.easeType) {
		case GoEaseType.BackOut:
			t -= 1;
			return t * t * (2.70158f * t + 1.70158f) + 1;
		case GoEaseType.CircOut:
			t -= 1;
			return (float)Math.Sqrt (1 - t * t);
		case GoEaseType.ElasticOut:
			if (t <= 0 || t >= 1)
				return t;
			return (float)(Math.Pow (2, -10 * t) * Math.Sin ((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
		default:
			return t;
		}
	}

	private static object Lerp (object from, object to, float t)
	{
		if (to is float)
			return (float)from + ((float)to - (float)from) * t;
		if (to is int)
			return (int)Math.Round ((int)from + ((int)to - (int)from) * t);
		Color a = (Color)from, b = (Color)to;
		return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	private object GetValue (string propertyName)
	{
		var property = target.GetType ().GetProperty (propertyName);
		if (property != null)
			return property.GetValue (target);
		return target.GetType ().GetField (propertyName).GetValue (target);
	}

	private void SetValue (string propertyName, object value)
	{
		var property = target.GetType ().GetProperty (propertyName);
		if (property != null)
			property.SetValue (target, value);
		else
			target.GetType ().GetField (propertyName).SetValue (target, value);
	}
}
