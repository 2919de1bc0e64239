// Stand-in for the Unity engine: the frame loop (EngineLoop, host side), Time, Screen, Application, Debug, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		internal static string sSceneToLoad;

		public static Action<string> SceneSetUp;
		public static int ExceptionCount;

		public static IEnumerable<GameObject> AllObjects => sObjects.FindAll(g => !g.mDestroyed);

		// one frame: input, Starts, Updates, LateUpdates, OnGUI, destroys, scene load
		public static void RunFrame()
		{
			Time.advance_();
			Input.snapshot_();
			runStarts_();
			foreach (var b in sBehaviours.ToArray()) if (b.mUpdate != null && canRun_(b)) call_(b.mUpdate);
			foreach (var b in sBehaviours.ToArray()) if (b.mLateUpdate != null && canRun_(b)) call_(b.mLateUpdate);
			GUI.begin_();
			// OnGUI runs once a frame here; Unity calls it once per GUI event, at least a layout
			// and a repaint pass.
			foreach (var b in sBehaviours.ToArray()) if (b.mOnGUI != null && canRun_(b)) call_(b.mOnGUI);
			GUI.end_();
			flushDestroys_();
			if (sSceneToLoad != null) {
				string name = sSceneToLoad;
				sSceneToLoad = null;
				LoadScene(name);
			}
		}

		public static void LoadScene(string name)
		{
			destroyAll_(true);
			SceneSetUp?.Invoke(name);
		}

		public static void Reset()
		{
			destroyAll_(false);
			sObjects.Clear(); sBehaviours.Clear(); sPendingStart.Clear(); sDestroyQueue.Clear();
			sSceneToLoad = null;
			Camera.sCameras.Clear();
			RenderTexture.active = null;
			Input.reset_();
			GUI.reset_();
			GL.reset_();
			Time.reset_();
			ExceptionCount = 0;
		}

		internal static void register_(Component c)
		{
			if (c is MonoBehaviour b) { sBehaviours.Add(b); sPendingStart.Add(b); }
			if (c is Camera cam) Camera.sCameras.Add(cam);
		}
		internal static void awake_(Component c)
		{
			c.mAwoken = true;
			if (c is MonoBehaviour b) call_(b.mAwake);
		}
		internal static void call_(Action a)
		{
			if (a == null) return;
			try { a(); }
			catch (Exception e) {
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				ExceptionCount++;
				Debug.LogException(e);
			}
		}
		static bool canRun_(MonoBehaviour b) => b.mStarted && !b.mDestroyed && b.enabled && b.mGameObject.mActive;

		static void runStarts_()
		{
			// a Start may add components; those start in this same step
			bool any = true;
			while (any) {
				any = false;
				foreach (var b in sPendingStart.ToArray()) {
					if (b.mDestroyed) { sPendingStart.Remove(b); continue; }
					if (!b.mAwoken || !b.enabled || !b.mGameObject.mActive) continue;
					sPendingStart.Remove(b);
					b.mStarted = true;
					any = true;
					call_(b.mStart);
				}
			}
		}

		internal static void destroy_(Object o)
		{
			if ((object)o == null || o.mDestroyed || o.mDestroyQueued) return;
			o.mDestroyQueued = true;
			sDestroyQueue.Add(o);
		}
		static void destroyNow_(Object o)
		{
			if (o.mDestroyed) return;
			if (o is GameObject g) {
				foreach (var c in g.mComponents.ToArray())
					if (c.mAwoken && !c.mDestroyed && c is MonoBehaviour b) call_(b.mOnDestroy);
				foreach (var c in g.mComponents) c.mDestroyed = true;
				g.mDestroyed = true;
			} else if (o is Component c) {
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c.mAwoken && c is MonoBehaviour b) call_(b.mOnDestroy);
				c.mDestroyed = true;
				c.mGameObject.mComponents.Remove(c);
			} else {
				o.mDestroyed = true;
			}
		}
		static void flushDestroys_()
		{
			while (sDestroyQueue.Count > 0) {
				var list = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (var o in list) destroyNow_(o);
			}
			sObjects.RemoveAll(g => g.mDestroyed);
			sBehaviours.RemoveAll(b => b.mDestroyed);
			sPendingStart.RemoveAll(b => b.mDestroyed);
			Camera.sCameras.RemoveAll(c => c.mDestroyed);
		}
		static void destroyAll_(bool keepMarked)
		{
			foreach (var g in sObjects.ToArray())
				if (!g.mDestroyed && !(keepMarked && g.mKeep)) destroyNow_(g);
			flushDestroys_();
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 1/60 s whatever real time passes, and time is 0 on the first
		/// frame; Unity measures real frame times.
		/// </summary>
		public static float deltaTime => 1f / 60f;
		public static float unscaledDeltaTime => deltaTime;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		internal static void advance_() { frameCount++; time = (frameCount - 1) * deltaTime; }
		internal static void reset_() { frameCount = 0; time = 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is always 1280 by 720, unlike Unity, which reports the window's size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public static class Application
	{
		public static string dataPath => Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets";
		public static bool isPlaying => true;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// done at the end of the frame
		public static void LoadScene(string sceneName) { EngineLoop.sSceneToLoad = sceneName; }
	}
}
