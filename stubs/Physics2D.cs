// Stand-in for Unity's 2D physics, plain: axis-aligned boxes, one dynamic or kinematic body per
// object, gravity, push-out along the axis of least overlap, trigger messages and Linecast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool isKinematic;
		public float gravityScale = 1f;
		private Vector2 force;
		[NonSerialized] internal HashSet<Collider2D> triggers = new HashSet<Collider2D>();

		/// <summary>As Unity's default mode: the next step adds force x dt / mass, with mass 1.</summary>
		public void AddForce(Vector2 f) {
			force += f;
		}

		internal Vector2 TakeForce() {
			Vector2 f = force;
			force = Vector2.zero;
			return f;
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		/// <summary>Offset of the box's middle from the object's position.</summary>
		public Vector2 center;

		internal Vector2 Min { get { return (Vector2)transform.position + center - size * 0.5f; } }
		internal Vector2 Max { get { return (Vector2)transform.position + center + size * 0.5f; } }
	}

	public struct RaycastHit2D {
		public Collider2D collider;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<int> ignored = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			if (ignore) {
				ignored.Add(Pair(layer1, layer2));
			} else {
				ignored.Remove(Pair(layer1, layer2));
			}
		}

		static int Pair(int a, int b) { return Math.Min(a, b) * 32 + Math.Max(a, b); }

		static List<BoxCollider2D> Boxes() {
			return Host.all.OfType<BoxCollider2D>().Where(b => b.isActiveAndEnabled).ToList();
		}

		/// <summary>
		/// The nearest box on the mask that the segment touches; touching an edge counts.
		/// </summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) {
			RaycastHit2D hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (BoxCollider2D box in Boxes()) {
				if ((layerMask & (1 << box.gameObject.layer)) == 0) { continue; }
				float t = Enter(start, end, box.Min, box.Max);
				if (t < best) {
					best = t;
					hit.collider = box;
				}
			}
			return hit;
		}

		static float Enter(Vector2 s, Vector2 e, Vector2 min, Vector2 max) {
			float tmin = 0, tmax = 1;
			float[] from = { s.x, s.y }, d = { e.x - s.x, e.y - s.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
			for (int i = 0; i < 2; i++) {
				if (Math.Abs(d[i]) < 1e-7f) {
					if (from[i] < lo[i] || from[i] > hi[i]) { return float.MaxValue; }
					continue;
				}
				float t1 = (lo[i] - from[i]) / d[i], t2 = (hi[i] - from[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax ? tmin : float.MaxValue;
		}

		static Vector2 Overlap(BoxCollider2D a, BoxCollider2D b) {
			return new Vector2(Math.Min(a.Max.x, b.Max.x) - Math.Max(a.Min.x, b.Min.x), Math.Min(a.Max.y, b.Max.y) - Math.Max(a.Min.y, b.Min.y));
		}

		/// <summary>
		/// A dynamic body gets gravity and forces, moves, and is pushed out of each solid box it
		/// overlaps (largest overlap first), with that velocity component zeroed; a kinematic body
		/// just moves. Then trigger messages.
		/// </summary>
		internal static void Step(float dt) {
			List<BoxCollider2D> boxes = Boxes();
			foreach (Rigidbody2D rb in Host.all.OfType<Rigidbody2D>().Where(r => r.gameObject.activeInHierarchy).ToList()) {
				if (!rb.isKinematic) {
					rb.velocity += (gravity * rb.gravityScale + rb.TakeForce()) * dt;
				}
				rb.transform.position += (Vector3)(rb.velocity * dt);
				BoxCollider2D body = rb.GetComponent<BoxCollider2D>();
				if (body == null) { continue; }
				List<BoxCollider2D> touching = boxes.Where(b => b.gameObject != rb.gameObject && Overlap(body, b).x > 0 && Overlap(body, b).y > 0).ToList();
				if (!rb.isKinematic) {
					foreach (BoxCollider2D box in touching.Where(b => !b.isTrigger && !ignored.Contains(Pair(b.gameObject.layer, rb.gameObject.layer)))
					         .OrderByDescending(b => Overlap(body, b).x * Overlap(body, b).y).ToList()) {
						Vector2 o = Overlap(body, box);
						if (o.x <= 0 || o.y <= 0) { continue; }
						Vector2 mid = (body.Min + body.Max) * 0.5f, boxMid = (box.Min + box.Max) * 0.5f;
						if (o.x < o.y) {
							rb.transform.position += new Vector3(mid.x > boxMid.x ? o.x : -o.x, 0, 0);
							rb.velocity.x = 0;
						} else {
							rb.transform.position += new Vector3(0, mid.y > boxMid.y ? o.y : -o.y, 0);
							rb.velocity.y = 0;
						}
					}
				}
				HashSet<Collider2D> now = new HashSet<Collider2D>(touching.Where(b => b.isTrigger));
				foreach (Collider2D trigger in now) {
					string message = rb.triggers.Contains(trigger) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
					foreach (MonoBehaviour b in rb.gameObject.components.OfType<MonoBehaviour>().ToList()) {
						Host.Send(b, message, trigger);
					}
				}
				rb.triggers = now;
			}
		}
	}
}
