// Stand-in for DOTween: linear move and scale tweens of a Transform, played frame by frame, and
// sequences that play their tweens one after another.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();

	public class Tween {
		internal TweenCallback onComplete;

		/// <summary>Advances by dt; true once finished (the callback has run then).</summary>
		internal virtual bool Advance(float dt) {
			return true;
		}

		internal bool Finish() {
			if (onComplete != null) { onComplete(); }
			return true;
		}
	}

	public class Tweener : Tween {
		internal Transform target;
		internal Vector3 from, to;
		internal bool scale, started;
		internal float duration, elapsed;

		internal override bool Advance(float dt) {
			if (!target) { return true; }
			if (!started) {
				from = scale ? target.localScale : target.position;
				started = true;
			}
			elapsed += dt;
			float k = elapsed >= duration ? 1 : elapsed / duration;
			// This stub interpolates linearly; DOTween eases with OutQuad by default.
			Vector3 v = from + (to - from) * k;
			if (scale) {
				target.localScale = v;
			} else {
				target.position = v;
			}
			return k >= 1 && Finish();
		}
	}

	public class Sequence : Tween {
		private List<Tween> tweens = new List<Tween>();

		public Sequence Append(Tween t) {
			DOTween.playing.Remove(t);
			tweens.Add(t);
			return this;
		}

		internal override bool Advance(float dt) {
			if (tweens.Count > 0 && tweens[0].Advance(dt)) { tweens.RemoveAt(0); }
			return tweens.Count == 0 && Finish();
		}
	}

	public static class DOTween {
		internal static List<Tween> playing = new List<Tween>();

		public static Sequence Sequence() {
			return Play(new Sequence());
		}

		internal static T Play<T>(T t) where T : Tween {
			playing.Add(t);
			return t;
		}

		internal static void Step(float dt) {
			foreach (Tween t in playing.ToList()) {
				if (t.Advance(dt)) { playing.Remove(t); }
			}
		}
	}

	public static class TweenExtensions {
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
			return DOTween.Play(new Tweener { target = target, to = endValue, duration = duration });
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return DOTween.Play(new Tweener { target = target, to = endValue, duration = duration, scale = true });
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action;
			return t;
		}
	}
}
