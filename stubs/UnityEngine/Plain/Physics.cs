// Stand-in for the Unity engine: 3D physics. In each fixed step bodies gain gravity, move by their velocity and stop
// against the colliders they meet, or bounce off them as their physic materials say; contacts send the collision and trigger messages; queries answer from the enabled
// colliders of active objects. No rotation, joints or friction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64, FreezeRotation = 112 }

	// How colliders bounce off each other: as far as the bouncier of their two materials says.
	public class PhysicMaterial : Object
	{
		public float bounciness;

		internal static float Bounce(Collider a, Collider b)
		{
			return Mathf.Max(a.sharedMaterial != null ? a.sharedMaterial.bounciness : 0f, b.sharedMaterial != null ? b.sharedMaterial.bounciness : 0f);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public float sleepThreshold = 0.005f;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force * (1f / mass); break;
				default: velocity += force; break;
			}
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			var offset = position - explosionPosition;
			var distance = offset.magnitude;
			if (distance <= explosionRadius)
				AddForce(offset.normalized * (explosionForce * (1f - distance / explosionRadius)));
		}

		public void WakeUp() { }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public float contactOffset = 0.01f;
		public PhysicMaterial sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return Shape().Bounds(); } }

		internal bool Live { get { return enabled && !destroyed && go != null && go.activeInHierarchy; } }

		internal virtual Shape Shape() { return new Shape(transform.position, transform.position, 0f); }

		protected float MaxScale
		{
			get { var s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Shape Shape() { return new Shape(transform.position, transform.position, radius * MaxScale); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Shape Shape() { return new Shape(transform.position, transform.rotation, Vector3.Scale(size, transform.lossyScale) * 0.5f); }
	}

	// A capsule along its local Y axis.
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;

		internal override Shape Shape()
		{
			float r = radius * MaxScale;
			var half = transform.rotation * Vector3.up * Mathf.Max(0f, height * 0.5f * MaxScale - r);
			return new Shape(transform.position + half, transform.position - half, r);
		}
	}

	// A mesh collider collides as its mesh's bounds.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Shape Shape()
		{
			if (sharedMesh == null || sharedMesh.vertices.Length == 0) return base.Shape();
			var b = new Bounds(transform.TransformPoint(sharedMesh.vertices[0]), Vector3.zero);
			foreach (var v in sharedMesh.vertices) b.Encapsulate(transform.TransformPoint(v));
			return new Shape(b.center, Quaternion.identity, b.extents);
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static float sleepThreshold = 0.005f;

		internal static readonly List<Collider> all = new List<Collider>();
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), Contact> touching = new Dictionary<(Collider, Collider), Contact>();

		struct Contact { public bool trigger; public Vector3 normal, point; public float separation; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5) { return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5) { return SphereCast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return SphereCastAll(ray, 0f, maxDistance, layerMask); }
		public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) { RaycastHit hit; return SphereCast(ray, radius, out hit, maxDistance, layerMask); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask); }

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			var hits = SphereCastAll(ray, radius, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// The hits nearest first.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Colliders(layerMask))
			{
				RaycastHit hit;
				if (!c.Shape().Cast(ray.origin, ray.direction, radius, maxDistance, out hit)) continue;
				hit.collider = c;
				hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			var sphere = new Shape(position, position, radius);
			Vector3 normal, point;
			return Colliders(layerMask).Where(c => sphere.Separation(c.Shape(), out normal, out point) <= 0f).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		// The project's layer collision matrix: the Interaction layer answers queries and touches nothing.
		static bool LayersCollide(Collider a, Collider b)
		{
			int interaction = LayerMask.NameToLayer("Interaction");
			return a.gameObject.layer != interaction && b.gameObject.layer != interaction;
		}

		static Collider[] Colliders(int layerMask)
		{
			return all.Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Live).ToArray();
		}

		static bool Touches(Collider a, Collider b, Rigidbody bodyA, out Contact contact)
		{
			contact = new Contact { trigger = a.isTrigger || b.isTrigger };
			if (a == b || bodyA != null && b.attachedRigidbody == bodyA || ignored.Contains((a, b)) || !LayersCollide(a, b)) return false;
			contact.separation = a.Shape().Separation(b.Shape(), out contact.normal, out contact.point);
			return contact.trigger ? contact.separation < 0f : contact.separation <= a.contactOffset;
		}

		// One fixed step: bodies gain gravity, move by their velocity and stop against the solid colliders they meet;
		// then the contacts begun, kept and ended send their messages to both sides.
		internal static void Step(float deltaTime)
		{
			all.RemoveAll(c => c.destroyed);
			var live = Colliders(-1);
			var bodies = EngineLoop.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToArray();
			var now = new Dictionary<(Collider, Collider), Contact>();
			foreach (var body in bodies.Where(r => !r.isKinematic)) Move(body, live, deltaTime, now);
			foreach (var body in bodies)
				foreach (var a in live.Where(c => c.attachedRigidbody == body))
					foreach (var b in live)
					{
						Contact contact;
						if (!now.ContainsKey(Key(a, b)) && Touches(a, b, body, out contact) && (contact.trigger || Solid(body, b))) Record(now, a, b, contact);
					}
			var before = touching;
			touching = now;
			foreach (var pair in now)
			{
				bool kept = before.ContainsKey(pair.Key);
				Send(pair.Key, pair.Value, pair.Value.trigger ? (kept ? "OnTriggerStay" : "OnTriggerEnter") : (kept ? "OnCollisionStay" : "OnCollisionEnter"));
			}
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && pair.Key.Item1.Live && pair.Key.Item2.Live)
					Send(pair.Key, pair.Value, pair.Value.trigger ? "OnTriggerExit" : "OnCollisionExit");
		}

		// A kinematic body meets only the bodies that move.
		static bool Solid(Rigidbody body, Collider other)
		{
			var otherBody = other.attachedRigidbody;
			return !body.isKinematic || otherBody != null && !otherBody.isKinematic;
		}

		static void Move(Rigidbody body, Collider[] live, float deltaTime, Dictionary<(Collider, Collider), Contact> now)
		{
			if (body.useGravity) body.velocity += gravity * deltaTime;
			bool freezeY = (body.constraints & RigidbodyConstraints.FreezePositionY) != 0;
			if (freezeY) body.velocity.y = 0f;
			var own = live.Where(c => c.attachedRigidbody == body).ToArray();
			float size = own.Select(c => c.bounds.extents).Select(e => Mathf.Min(e.x, Mathf.Min(e.y, e.z))).DefaultIfEmpty(0.5f).Min();
			var step = body.velocity * deltaTime;
			int count = Mathf.Clamp(Mathf.CeilToInt(step.magnitude / Mathf.Max(0.5f * size, 0.01f)), 1, 32);
			bool resting = false;
			for (int i = 0; i < count; i++)
			{
				body.position += body.velocity * (deltaTime / count);
				foreach (var a in own)
					foreach (var b in live)
					{
						Contact contact;
						if (!Touches(a, b, body, out contact)) continue;
						if (!contact.trigger)
						{
							var normal = contact.normal;
							if (freezeY) normal.y = 0f;
							if (contact.separation < 0f) body.position -= normal * contact.separation;
							float into = Vector3.Dot(body.velocity, normal);
							if (into < 0f) body.velocity -= normal * into * (1f + PhysicMaterial.Bounce(a, b));
							resting = true;
						}
						Record(now, a, b, contact);
					}
			}
			// A body resting on something with less energy than its sleep threshold goes to sleep.
			if (resting && 0.5f * body.velocity.sqrMagnitude < body.sleepThreshold) body.velocity = Vector3.zero;
		}

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a); }

		static void Record(Dictionary<(Collider, Collider), Contact> now, Collider a, Collider b, Contact contact)
		{
			var key = Key(a, b);
			if (key.Item1 != a) { contact.normal = -contact.normal; }
			now[key] = contact;
		}

		// The message goes to each collider's object and to its body's object; a collision's normal points towards the receiver.
		static void Send((Collider, Collider) pair, Contact contact, string message)
		{
			Deliver(pair.Item1, pair.Item2, contact.normal, contact.point, contact.trigger, message);
			Deliver(pair.Item2, pair.Item1, -contact.normal, contact.point, contact.trigger, message);
		}

		static void Deliver(Collider self, Collider other, Vector3 normal, Vector3 point, bool trigger, string message)
		{
			if (!self.Live || !other.Live) return;
			object argument = trigger ? (object)other : new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
			var body = self.attachedRigidbody;
			foreach (var g in new[] { self.gameObject, body != null ? body.gameObject : null }.Distinct())
				if (g != null && !g.destroyed) g.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}
	}
}
