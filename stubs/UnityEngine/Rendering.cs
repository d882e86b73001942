// Plain stand-in for the Unity engine: rendering, animation, sound and the immediate GUI. Nothing is drawn or
// heard; each part remembers what it was asked, and the GUI keeps what a frame drew in Host.labels and Host.textures.
using System;

namespace UnityEngine {

	public class Texture : Object {}

	public class Texture2D : Texture {}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component {
		public Material[] materials = { new Material() };
		public Material material { get { return materials[0]; } }
	}

	public class Camera : Behaviour {
		public static Camera main {
			get {
				foreach (GameObject o in Host.objects) {
					Camera camera = o.GetComponent<Camera>();
					if (camera != null && camera.enabled && o.activeInHierarchy) return camera;
				}
				return null;
			}
		}

		// A 60 degree field of view; screen points count from the bottom left.
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = Screen.height / 2f / MathF.Tan(MathF.PI / 6) / local.z;
			return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
		}
	}

	public class Animator : Behaviour {
		public string state;

		public void CrossFade(string stateName, float transitionDuration) {
			state = stateName;
		}

		public void Play(string stateName) {
			state = stateName;
		}
	}

	public class Animation : Behaviour {
		public string state;

		public void Play(string animation) {
			state = animation;
		}

		public void CrossFade(string animation, float fadeLength) {
			state = animation;
		}
	}

	public class ParticleEmitter : Component {
		public bool emit;
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true, isPlaying;

		public void Play() {
			isPlaying = true;
		}

		public void PlayDelayed(float delay) {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public static class AudioListener {
		public static bool pause;
	}

	public class GUIStyleState {
		public Color textColor;
	}

	public class GUIStyle {
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI {
		public static Color color = Color.white;

		// True in the frame in which the player's click falls inside the rect.
		public static bool Button(Rect position, Texture image, GUIStyle style) {
			Host.textures.Add(image);
			return Host.click.HasValue && position.Contains(Host.click.Value);
		}

		public static void DrawTexture(Rect position, Texture image) {
			Host.textures.Add(image);
		}

		public static void Label(Rect position, string text, GUIStyle style) {
			Host.labels.Add(text);
		}
	}
}
