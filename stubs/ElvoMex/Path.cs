// Stand-in for org.ElvoMex.Core.Path: timed steps run one after another, frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace org.ElvoMex.Core.Path {
	public class CPath {
		static PathRunner runner;
		readonly List<(float time, Action<float> step)> steps = new();
		readonly float createdAt = Time.time;
		int index;
		float elapsed;
		bool stopped;
		public bool Loop;

		/// <summary>The path runs from the next frame on.</summary>
		public static CPath Create() {
			if (!runner) {
				runner = new GameObject("CPathRunner").AddComponent<PathRunner>();
			}
			var path = new CPath();
			runner.paths.Add(path);
			return path;
		}

		public CPath Action(Action action) => Step(0f, _ => action());

		/// <summary>A step of time seconds, called each frame with the part of it that has passed (0..1).</summary>
		internal CPath Step(float time, Action<float> step) {
			steps.Add((time, step));
			return this;
		}

		public void StopPath() => stopped = true;

		/// <summary>Returns false once the path has ended.</summary>
		internal bool Tick(float deltaTime) {
			if (createdAt == Time.time) {
				return true;
			}
			elapsed += deltaTime;
			while (!stopped && index < steps.Count) {
				var (time, step) = steps[index];
				if (elapsed < time) {
					step(elapsed / time);
					return true;
				}
				step(1f);
				elapsed -= time;
				index = Loop && index + 1 == steps.Count ? 0 : index + 1;
			}
			return false;
		}

		class PathRunner : MonoBehaviour {
			internal readonly List<CPath> paths = new();

			void Update() {
				foreach (CPath path in paths.ToList()) {
					if (!path.Tick(Time.deltaTime)) {
						paths.Remove(path);
					}
				}
			}
		}
	}

	/// <summary>Steps that call back from + (to - from) * ease(t) each frame and end on to.</summary>
	public static class EasingPath {
		static CPath Ease(CPath path, float time, float from, float to, Action<float> callback, Func<float, float> ease) =>
			path.Step(time, t => callback(from + (to - from) * ease(t)));

		public static CPath EasingLinear(this CPath path, float time, float from, float to, Action<float> callback) =>
			Ease(path, time, from, to, callback, t => t);

		public static CPath EasingQuadEaseIn(this CPath path, float time, float from, float to, Action<float> callback) =>
			Ease(path, time, from, to, callback, t => t * t);

		public static CPath EasingCircEaseIn(this CPath path, float time, float from, float to, Action<float> callback) =>
			Ease(path, time, from, to, callback, t => 1f - MathF.Sqrt(1f - t * t));

		public static CPath EasingCircEaseOut(this CPath path, float time, float from, float to, Action<float> callback) =>
			Ease(path, time, from, to, callback, t => MathF.Sqrt(1f - (t - 1f) * (t - 1f)));

		public static CPath EasingCubicEaseInOut(this CPath path, float time, float from, float to, Action<float> callback) =>
			Ease(path, time, from, to, callback, t => t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f);
	}
}
