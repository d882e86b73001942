// Plain stand-in for the Unity engine: time, input, screen, application and resources, and Host,
// which is not Unity API: the host's side that Unity's player does (levels, frames, the player's input).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(MonoBehaviour behaviour, string method, float time)> invocations = new List<(MonoBehaviour, string, float)>();
		internal static Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static List<KeyCode> keysDown = new List<KeyCode>();
		internal static Vector2? click;
		static List<KeyCode> pressedKeys = new List<KeyCode>();
		static Vector2? pendingClick;

		// What OnGUI drew in the last frame.
		public static List<string> labels = new List<string>();
		public static List<Texture> textures = new List<Texture>();

		public static void RegisterLevel(int index, Action build) {
			levels[index] = build;
		}

		// Input for the next frame: a key pressed, a click at a screen point (from the top left, as GUI rects are).
		public static void PressKey(KeyCode key) {
			pressedKeys.Add(key);
		}

		public static void Click(float x, float y) {
			pendingClick = new Vector2(x, y);
		}

		// One frame: Start for new behaviours, Update, the Invokes that are due, then OnGUI.
		public static void Step(float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			keysDown = pressedKeys;
			pressedKeys = new List<KeyCode>();
			click = pendingClick;
			pendingClick = null;
			foreach (MonoBehaviour behaviour in Behaviours())
				if (!behaviour.started) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
			foreach (MonoBehaviour behaviour in Behaviours())
				if (behaviour.started) behaviour.Call("Update");
			foreach (var invocation in invocations.FindAll(i => i.time <= Time.time))
				if (invocations.Remove(invocation)) invocation.behaviour.Call(invocation.method);
			labels.Clear();
			textures.Clear();
			foreach (MonoBehaviour behaviour in Behaviours())
				if (behaviour.started) behaviour.Call("OnGUI");
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject o in objects.ToArray())
				if (o.activeInHierarchy)
					foreach (Component component in o.components.ToArray())
						if (component is MonoBehaviour behaviour && behaviour.enabled) behaviours.Add(behaviour);
			return behaviours;
		}
	}

	public static class Time {
		public static float time, deltaTime, timeScale = 1;
	}

	public enum KeyCode { Space, A }

	public static class Input {
		public static bool GetKeyDown(KeyCode key) {
			return Host.keysDown.Contains(key);
		}
	}

	public static class Screen {
		public static int width = 840, height = 480;
	}

	public static class Application {
		public static int targetFrameRate;

		// Drops the level's objects with their pending Invokes, then builds the level.
		public static void LoadLevel(int index) {
			Host.objects.RemoveAll(o => !o.keptOnLoad);
			Host.invocations.RemoveAll(i => !i.behaviour.gameObject.keptOnLoad);
			Host.levels[index]();
		}
	}

	public static class QualitySettings {
		public static int vSyncCount;
	}

	// Nothing to combine without a renderer.
	public static class StaticBatchingUtility {
		public static void Combine(GameObject root) {}
	}

	public static class Resources {
		// Finds the file under Resources/ beside the build; null when there is none.
		public static T Load<T>(string path) where T : Object, new() {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(folder) || Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length == 0)
				return null;
			return new T { name = Path.GetFileName(path) };
		}
	}
}
