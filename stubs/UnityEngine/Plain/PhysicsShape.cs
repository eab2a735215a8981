// Stand-in for the Unity engine: the world-space shapes of the physics stand-in's colliders, and their geometry
// (nearest points, separations and ray or swept-sphere hits).
using System;

namespace UnityEngine
{
	// A segment (a point where its ends meet) grown by a radius, or an oriented box.
	internal struct Shape
	{
		readonly bool box;
		readonly Vector3 a, b, half;
		readonly Quaternion rotation;
		public readonly float radius;

		public Shape(Vector3 a, Vector3 b, float radius)
		{
			box = false;
			this.a = a;
			this.b = b;
			this.radius = radius;
			half = Vector3.zero;
			rotation = Quaternion.identity;
		}

		public Shape(Vector3 center, Quaternion rotation, Vector3 half)
		{
			box = true;
			a = b = center;
			this.rotation = rotation;
			this.half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			radius = 0f;
		}

		Vector3 Center { get { return (a + b) * 0.5f; } }

		public Bounds Bounds()
		{
			if (!box) { var bounds = new Bounds(a, Vector3.zero); bounds.Encapsulate(b); bounds.Expand(2f * radius); return bounds; }
			var r = rotation;
			var extents = new Vector3(
				Mathf.Abs((r * Vector3.right).x) * half.x + Mathf.Abs((r * Vector3.up).x) * half.y + Mathf.Abs((r * Vector3.forward).x) * half.z,
				Mathf.Abs((r * Vector3.right).y) * half.x + Mathf.Abs((r * Vector3.up).y) * half.y + Mathf.Abs((r * Vector3.forward).y) * half.z,
				Mathf.Abs((r * Vector3.right).z) * half.x + Mathf.Abs((r * Vector3.up).z) * half.y + Mathf.Abs((r * Vector3.forward).z) * half.z);
			return new Bounds(a, extents * 2f);
		}

		// The point of the shape's core (its segment or box) nearest to p.
		public Vector3 Nearest(Vector3 p)
		{
			if (!box) return OnSegment(a, b, p);
			var l = Quaternion.Inverse(rotation) * (p - a);
			return a + rotation * new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
		}

		static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			var ab = b - a;
			float len = ab.sqrMagnitude;
			return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		// How far this shape is from the other (negative where they overlap), with the normal pointing from the other
		// shape towards this one and the contact point on the other's surface.
		public float Separation(Shape other, out Vector3 normal, out Vector3 point)
		{
			if (box)
			{
				// A box against a box is taken as a sphere within the first box.
				var self = other.box ? new Shape(a, a, Mathf.Min(half.x, Mathf.Min(half.y, half.z))) : this;
				if (!other.box) { float d = other.Separation(self, out normal, out point); normal = -normal; return d; }
				return self.Separation(other, out normal, out point);
			}
			float t = 0f;
			if ((b - a).sqrMagnitude > 1e-12f)
			{
				// The distance from a point of the segment to a convex core is convex along the segment.
				float lo = 0f, hi = 1f;
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (other.Distance(Vector3.Lerp(a, b, m1)) <= other.Distance(Vector3.Lerp(a, b, m2))) hi = m2;
					else lo = m1;
				}
				t = (lo + hi) * 0.5f;
			}
			var pa = Vector3.Lerp(a, b, t);
			var pb = other.Nearest(pa);
			float dist = (pa - pb).magnitude;
			if (dist > 1e-5f)
			{
				normal = (pa - pb) / dist;
				point = pb + normal * other.radius;
				return dist - radius - other.radius;
			}
			if (other.box)
			{
				// Inside the box: out through its nearest face.
				var l = Quaternion.Inverse(other.rotation) * (pa - other.a);
				float best = float.MaxValue;
				normal = Vector3.up;
				for (int i = 0; i < 3; i++)
				{
					float depth = other.half[i] - Mathf.Abs(l[i]);
					if (depth >= best) continue;
					best = depth;
					var axis = Vector3.zero;
					axis[i] = l[i] < 0f ? -1f : 1f;
					normal = other.rotation * axis;
				}
				point = pa + normal * best;
				return -best - radius;
			}
			normal = Center - other.Center;
			normal = normal.sqrMagnitude > 1e-10f ? normal.normalized : Vector3.up;
			point = pb + normal * other.radius;
			return -radius - other.radius;
		}

		float Distance(Vector3 p) { return (p - Nearest(p)).magnitude; }

		// Where a ray, or a sphere of the given radius swept along it, first meets the shape within maxDistance.
		// A shape that the ray or sphere starts in is not met.
		public bool Cast(Vector3 origin, Vector3 direction, float sweep, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float total = radius + sweep;
			if (Distance(origin) <= total) return false;
			float t;
			if (!box)
			{
				if (!Capsule(origin, direction, a, b, total, out t)) return false;
			}
			else
			{
				var inverse = Quaternion.Inverse(rotation);
				if (!RoundedBox(inverse * (origin - a), inverse * direction, half, sweep, out t)) return false;
			}
			if (t > maxDistance) return false;
			var center = origin + direction * t;
			var nearest = Nearest(center);
			var normal = center - nearest;
			if (normal.sqrMagnitude > 1e-10f) normal.Normalize();
			else
			{
				// A ray on a box's face: the face whose plane it lies on.
				var l = Quaternion.Inverse(rotation) * (center - a);
				int face = 0;
				for (int i = 1; i < 3; i++) if (Mathf.Abs(l[i]) - half[i] > Mathf.Abs(l[face]) - half[face]) face = i;
				var axis = Vector3.zero;
				axis[face] = l[face] < 0f ? -1f : 1f;
				normal = rotation * axis;
			}
			hit = new RaycastHit { distance = t, normal = normal, point = nearest + normal * radius };
			return true;
		}

		static bool Sphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			t = 0f;
			var m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			return true;
		}

		static bool Capsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
		{
			t = float.MaxValue;
			float s;
			if (Sphere(o, d, a, r, out s)) t = s;
			if (Sphere(o, d, b, r, out s)) t = Mathf.Min(t, s);
			var ab = b - a;
			float abab = ab.sqrMagnitude;
			if (abab > 1e-12f)
			{
				var dd = d - ab * (Vector3.Dot(d, ab) / abab);
				var mm = (o - a) - ab * (Vector3.Dot(o - a, ab) / abab);
				float qa = dd.sqrMagnitude, qb = 2f * Vector3.Dot(dd, mm), qc = mm.sqrMagnitude - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					s = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
					float along = Vector3.Dot(o + d * s - a, ab) / abab;
					if (s >= 0f && along >= 0f && along <= 1f) t = Mathf.Min(t, s);
				}
			}
			return t < float.MaxValue;
		}

		static bool Box(Vector3 o, Vector3 d, Vector3 h, out float t)
		{
			float near = 0f, far = float.MaxValue;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (Mathf.Abs(o[i]) > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return false;
			}
			t = near;
			return true;
		}

		// A box grown by a radius, in its own space: three grown boxes, twelve edge capsules and eight corner spheres.
		static bool RoundedBox(Vector3 o, Vector3 d, Vector3 h, float r, out float t)
		{
			t = float.MaxValue;
			float s;
			for (int i = 0; i < 3; i++)
			{
				var grown = h;
				grown[i] += r;
				if (Box(o, d, grown, out s)) t = Mathf.Min(t, s);
			}
			if (r > 0f)
				for (int i = 0; i < 3; i++)
					for (int corner = 0; corner < 4; corner++)
					{
						int j = (i + 1) % 3, k = (i + 2) % 3;
						var p = Vector3.zero;
						p[j] = (corner & 1) == 0 ? -h[j] : h[j];
						p[k] = (corner & 2) == 0 ? -h[k] : h[k];
						var q = p;
						p[i] = -h[i];
						q[i] = h[i];
						if (Capsule(o, d, p, q, r, out s)) t = Mathf.Min(t, s);
					}
			return t < float.MaxValue;
		}
	}
}
