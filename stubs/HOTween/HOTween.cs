// A small working replacement of HOTween, which no registry serves: tweens of a target's fields and properties
// (float, Vector3, Color, Quaternion), advanced each frame by Time.deltaTime, so Time.timeScale 0 holds them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween {

	public enum EaseType { EaseInQuad, EaseInCubic, EaseInCirc, EaseInBounce, EaseInOutBounce }

	public enum LoopType { Restart, YoyoInverse }

	public static class HOTween {
		internal static List<Tween> tweens = new List<Tween>();
		static GameObject updater;

		// The tweener plays at once.
		public static Tweener To(object target, float duration, TweenParms parms) {
			if (updater == null) {
				updater = new GameObject("HOTween");
				updater.AddComponent<HOTweenUpdater>();
				UnityEngine.Object.DontDestroyOnLoad(updater);
			}
			Tweener tweener = new Tweener(target, duration, parms);
			tweens.Add(tweener);
			return tweener;
		}

		public static void Pause() {
			foreach (Tween tween in tweens) tween.paused = true;
		}

		public static void Play(bool skipDelay = false) {
			foreach (Tween tween in tweens) {
				tween.paused = false;
				if (skipDelay) tween.delay = Math.Min(tween.delay, tween.elapsed);
			}
		}

		public static void Kill() {
			tweens.Clear();
		}

		internal static void Update(float seconds) {
			foreach (Tween tween in tweens.ToArray())
				if (!tween.paused && tweens.Contains(tween) && tween.Advance(seconds) >= 0) tweens.Remove(tween);
		}

		internal static float Eased(EaseType type, float p) {
			switch (type) {
			case EaseType.EaseInQuad: return p * p;
			case EaseType.EaseInCubic: return p * p * p;
			case EaseType.EaseInCirc: return 1 - MathF.Sqrt(1 - p * p);
			case EaseType.EaseInBounce: return 1 - BounceOut(1 - p);
			default: return p < 0.5f ? (1 - BounceOut(1 - 2 * p)) / 2 : (1 + BounceOut(2 * p - 1)) / 2;
			}
		}

		static float BounceOut(float p) {
			if (p < 1 / 2.75f) return 7.5625f * p * p;
			if (p < 2 / 2.75f) return 7.5625f * (p -= 1.5f / 2.75f) * p + 0.75f;
			if (p < 2.5f / 2.75f) return 7.5625f * (p -= 2.25f / 2.75f) * p + 0.9375f;
			return 7.5625f * (p -= 2.625f / 2.75f) * p + 0.984375f;
		}
	}

	class HOTweenUpdater : MonoBehaviour {
		void Update() {
			HOTween.Update(Time.deltaTime);
		}
	}

	public abstract class Tween {
		internal bool paused;
		internal float elapsed, delay;

		// Returns the seconds left over once it is complete, else -1.
		internal abstract float Advance(float seconds);
	}

	public class Tweener : Tween {
		object target;
		float duration;
		TweenParms parms;
		bool started;
		int stepsDone;

		internal Tweener(object target, float duration, TweenParms parms) {
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			delay = parms.delay;
		}

		internal override float Advance(float seconds) {
			elapsed += seconds;
			float time = elapsed - delay, total = duration * parms.loops;
			if (time < 0) return -1;
			if (!started) {
				started = true;
				foreach (TweenProperty property in parms.properties) property.Start(target);
				if (parms.onStart != null) parms.onStart();
			}
			bool done = time >= total;
			int step = done ? parms.loops - 1 : (int) (time / duration);
			float eased = parms.ease(done ? 1 : time / duration - step);
			if (parms.loopType == LoopType.YoyoInverse && step % 2 == 1) eased = 1 - eased;
			foreach (TweenProperty property in parms.properties) property.Apply(target, eased);
			if (parms.onUpdate != null) parms.onUpdate();
			for (; stepsDone < (done ? parms.loops : step); stepsDone++)
				if (parms.onStepComplete != null) parms.onStepComplete();
			if (!done) return -1;
			if (parms.onComplete != null) parms.onComplete();
			return time - total;
		}
	}

	public class Sequence : Tween {
		SequenceParms parms;
		List<Tweener> tweeners = new List<Tweener>();
		int current;

		public Sequence(SequenceParms parms) {
			this.parms = parms;
		}

		// The tweener leaves play on its own and waits for its turn here.
		public void Append(Tweener tweener) {
			HOTween.tweens.Remove(tweener);
			tweeners.Add(tweener);
		}

		public void Play() {
			HOTween.tweens.Add(this);
		}

		internal override float Advance(float seconds) {
			for (; current < tweeners.Count; current++)
				if ((seconds = tweeners[current].Advance(seconds)) < 0) return -1;
			if (parms.onComplete != null) parms.onComplete();
			return seconds;
		}
	}

	public class SequenceParms {
		internal Action onComplete;

		public SequenceParms OnComplete(Action callback) {
			onComplete = callback;
			return this;
		}
	}

	public class TweenParms {
		internal List<TweenProperty> properties = new List<TweenProperty>();
		internal Func<float, float> ease = p => p;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal Action onStart, onUpdate, onStepComplete, onComplete;

		public TweenParms Prop(string name, object end) {
			return Prop(name, end, false);
		}

		// A path brings its own ease.
		public TweenParms Prop(string name, object end, bool isRelative) {
			properties.Add(new TweenProperty(name, end, isRelative));
			if (end is PlugVector3Path path) Ease(path.easeType);
			return this;
		}

		public TweenParms Ease(EaseType type) {
			ease = p => HOTween.Eased(type, p);
			return this;
		}

		public TweenParms Ease(AnimationCurve curve) {
			ease = curve.Evaluate;
			return this;
		}

		public TweenParms Delay(float seconds) {
			delay = seconds;
			return this;
		}

		/// <summary>
		/// In this stub a count of -1 makes the total time negative, so the tween jumps to its end
		/// value and completes on its first frame after the delay, while HOTween reads -1 as
		/// looping forever.
		/// </summary>
		public TweenParms Loops(int count, LoopType type) {
			loops = count;
			loopType = type;
			return this;
		}

		public TweenParms OnStart(Action callback) {
			onStart = callback;
			return this;
		}

		public TweenParms OnUpdate(Action callback) {
			onUpdate = callback;
			return this;
		}

		public TweenParms OnStepComplete(Action callback) {
			onStepComplete = callback;
			return this;
		}

		public TweenParms OnComplete(Action callback) {
			onComplete = callback;
			return this;
		}
	}

	// One field or property of the target, read when the tween starts. Rotations tween by their Euler angles.
	class TweenProperty {
		string name;
		object end;
		bool isRelative;
		MemberInfo member;
		Type type;
		float[] from, to;

		internal TweenProperty(string name, object end, bool isRelative) {
			this.name = name;
			this.end = end;
			this.isRelative = isRelative;
		}

		internal void Start(object target) {
			member = target.GetType().GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
			FieldInfo field = member as FieldInfo;
			type = field != null ? field.FieldType : ((PropertyInfo) member).PropertyType;
			object value = field != null ? field.GetValue(target) : ((PropertyInfo) member).GetValue(target);
			if (end is PlugVector3Path path) {
				path.Start((Vector3) value);
				return;
			}
			from = Floats(value);
			to = Floats(end);
			if (isRelative)
				for (int i = 0; i < to.Length; i++) to[i] += from[i];
		}

		internal void Apply(object target, float t) {
			if (end is PlugVector3Path path) {
				Set(target, path.Evaluate(t));
				if (path.orientToPath) ((Transform) target).LookAt(path.Evaluate(t + 0.01f));
				return;
			}
			float[] value = new float[from.Length];
			for (int i = 0; i < value.Length; i++) value[i] = from[i] + (to[i] - from[i]) * t;
			if (type == typeof(Vector3)) Set(target, new Vector3(value[0], value[1], value[2]));
			else if (type == typeof(Color)) Set(target, new Color(value[0], value[1], value[2], value[3]));
			else if (type == typeof(Quaternion)) Set(target, Quaternion.Euler(value[0], value[1], value[2]));
			else Set(target, value[0]);
		}

		void Set(object target, object value) {
			if (member is FieldInfo field) field.SetValue(target, value);
			else ((PropertyInfo) member).SetValue(target, value);
		}

		static float[] Floats(object value) {
			switch (value) {
			case Vector3 v: return new[] { v.x, v.y, v.z };
			case Color c: return new[] { c.r, c.g, c.b, c.a };
			case Quaternion q: return Floats(q.eulerAngles);
			default: return new[] { Convert.ToSingle(value) };
			}
		}
	}
}
