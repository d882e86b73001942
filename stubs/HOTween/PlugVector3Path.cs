// Part of the small working replacement of HOTween: a tween of a Vector3 along a smooth curve through points.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween.Plugins {

	public enum PathType { Curved }

	public class PlugVector3Path {
		internal EaseType easeType;
		internal bool orientToPath;
		Vector3[] points;
		bool isRelative, closed;
		List<Vector3> path;

		/// <summary>
		/// The path type argument is ignored here; HOTween also supports linear paths.
		/// </summary>
		public PlugVector3Path(Vector3[] points, EaseType easeType, bool isRelative, PathType pathType) {
			this.points = points;
			this.easeType = easeType;
			this.isRelative = isRelative;
		}

		public PlugVector3Path ClosePath() {
			closed = true;
			return this;
		}

		public PlugVector3Path OrientToPath(bool orient) {
			orientToPath = orient;
			return this;
		}

		// The path begins where the target is; relative points are offsets from there.
		internal void Start(Vector3 from) {
			path = new List<Vector3> { from };
			foreach (Vector3 point in points) path.Add(isRelative ? from + point : point);
		}

		// A Catmull-Rom curve through the points, each stretch between two of them taking the same time.
		internal Vector3 Evaluate(float t) {
			int stretches = closed ? path.Count : path.Count - 1;
			float u = (closed ? t - MathF.Floor(t) : Math.Clamp(t, 0, 1)) * stretches;
			int i = Math.Min((int) u, stretches - 1);
			Vector3 p0 = Point(i - 1), p1 = Point(i), p2 = Point(i + 1), p3 = Point(i + 2);
			float s = u - i;
			return p1 + ((p2 - p0) * s + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (s * s) + (p1 * 3 - p0 - p2 * 3 + p3) * (s * s * s)) * 0.5f;
		}

		Vector3 Point(int i) {
			return closed ? path[(i + path.Count) % path.Count] : path[Math.Clamp(i, 0, path.Count - 1)];
		}
	}
}
