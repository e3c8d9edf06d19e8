// Stands in for the Unity engine: components on game objects and the frame loop that drives them
// (Awake on AddComponent, Start once, then Update and LateUpdate each frame, OnDestroy on quit),
// with the frame's time and input. The host (stubs/Player) runs the frames and feeds the input.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component
	{
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component
	{
	}

	public class GameObject
	{
		public GameObject (string name)
		{
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T ();
			component.gameObject = this;
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
				PlayerLoop.Add (behaviour);
			return component;
		}
	}

	public static class PlayerLoop
	{
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();

		internal static void Add (MonoBehaviour behaviour)
		{
			behaviours.Add (behaviour);
			Send (behaviour, "Awake");
		}

		/// <summary>
		/// Runs one frame of 1/60 s with the given touches and key down.
		/// </summary>
		public static void RunFrame (Touch[] touches = null, KeyCode key = KeyCode.None)
		{
			Input.touches = touches ?? new Touch[0];
			Input.keyDown = key;
			Time.frameCount++;
			Time.time += Time.deltaTime;
			for (int i = 0; i < behaviours.Count; i++) {
				if (started.Add (behaviours [i]))
					Send (behaviours [i], "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray ())
				Send (behaviour, "Update");
			foreach (MonoBehaviour behaviour in behaviours.ToArray ())
				Send (behaviour, "LateUpdate");
		}

		/// <summary>
		/// Ends the player: every behaviour is destroyed and PlayerPrefs are written and let go,
		/// so the next start reads them from the file again.
		/// </summary>
		public static void Quit ()
		{
			foreach (MonoBehaviour behaviour in behaviours)
				Send (behaviour, "OnDestroy");
			behaviours.Clear ();
			started.Clear ();
			PlayerPrefs.Save ();
			PlayerPrefs.Unload ();
		}

		private static void Send (MonoBehaviour behaviour, string message)
		{
			MethodInfo method = behaviour.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null)
				method.Invoke (behaviour, null);
		}
	}

	public static class Time
	{
		public static int frameCount;
		public static float deltaTime = 1f / 60f;
		public static float time;
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		internal static KeyCode keyDown;

		public static bool GetKeyDown (KeyCode key)
		{
			return keyDown == key;
		}
	}
}
