// Stand-in for the Unity engine: only the members that src/ and the example call, each doing
// plainly what Unity does with it. The loop, level loading and input are in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;
using Num = System.Numerics;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);

		public float magnitude => N.Length();
		public float sqrMagnitude => N.LengthSquared();
		public Vector3 normalized => magnitude > 1E-05f ? From(Num.Vector3.Normalize(N)) : zero;

		public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);
		public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);
		public static Vector3 operator *(Vector3 a, float d) => From(a.N * d);
		// Approximate, as in Unity.
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1E-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => N.GetHashCode();

		internal Num.Vector3 N => new Num.Vector3(x, y, z);
		internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
	}

	public struct Quaternion {
		internal Num.Quaternion q;

		internal static Quaternion identity => new Quaternion { q = Num.Quaternion.Identity };

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			return new Quaternion { q = Num.Quaternion.CreateFromAxisAngle(axis.normalized.N, angle * (float)Math.PI / 180) };
		}

		// a * b turns by b, then by a.
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
		public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.N, r.q));

		internal static Quaternion Inverse(Quaternion r) => new Quaternion { q = Num.Quaternion.Inverse(r.q) };

		// Unity's order: z, then x, then y.
		internal static Quaternion Euler(Vector3 e) {
			return AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, Vector3.right) * AngleAxis(e.z, new Vector3(0, 0, 1));
		}

		// Local z along forward, local y as near world up as it can be.
		internal static Quaternion LookRotation(Vector3 forward) {
			var f = Num.Vector3.Normalize(forward.N);
			var r = Num.Vector3.Cross(Num.Vector3.UnitY, f);
			r = r.LengthSquared() < 1E-12f ? Num.Vector3.UnitX : Num.Vector3.Normalize(r);
			var u = Num.Vector3.Cross(f, r);
			return new Quaternion { q = Num.Quaternion.CreateFromRotationMatrix(new Num.Matrix4x4(
				r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)) };
		}
	}

	public static class Mathf {
		public static int Abs(int value) => Math.Abs(value);
	}

	public static class Random {
		static System.Random source = new System.Random();

		// The top is excluded.
		public static int Range(int min, int max) => source.Next(min, max);
		public static float value => (float)source.NextDouble();
	}

	public static class Time {
		/// <summary>
		/// Fixed at frameTime everywhere in this stub, FixedUpdate included; Unity gives
		/// fixedDeltaTime inside FixedUpdate.
		/// </summary>
		public static float deltaTime => Engine.frameTime;
	}

	public class HideInInspectorAttribute : Attribute {
	}

	public class Object {
		static int lastId;
		int id = ++lastId;
		internal bool destroyed;

		internal virtual bool alive => !destroyed;

		public int GetInstanceID() => id;

		// True while the object exists.
		public static implicit operator bool(Object o) => o != null && o.alive;

		/// <summary>
		/// Copies the whole GameObject with its children and components and gives back the copy's
		/// part that matches the original.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var copies = new Dictionary<Object, Object>();
			var copy = Copy(original as GameObject ?? ((Component)original).gameObject, null, copies);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			// Awakes every script of the copy, including those on inactive objects; Unity awakes
			// only the active ones.
			foreach (var m in copy.GetComponentsInChildren<MonoBehaviour>())
				Engine.Awake(m);
			return copies[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies) {
			var copy = new GameObject(source.name) { active = source.active };
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.SetParent(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (var c in source.components) {
				// A shallow copy, so fields that point into the original hierarchy still point
				// there; Unity points them at the matching copies.
				var k = (Component)c.MemberwiseClone();
				k.id = ++lastId;
				k.gameObject = copy;
				if (k is MonoBehaviour m)
					m.awoken = m.started = false;
				copy.components.Add(k);
				copies[c] = k;
			}
			foreach (var child in source.transform.children)
				Copy(child.gameObject, copy.transform, copies);
			return copy;
		}

		/// <summary>
		/// A GameObject goes with its children; a component leaves its GameObject.
		/// </summary>
		public static void Destroy(Object o) {
			// Takes effect at once in this stub; Unity destroys at the end of the frame.
			if (o is GameObject g) {
				g.transform.parent?.children.Remove(g.transform);
				Engine.Drop(g, true);
			} else {
				var c = (Component)o;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		public static void DontDestroyOnLoad(Object o) {
			(o as GameObject ?? ((Component)o).gameObject).kept = true;
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		// Components on the active objects of the loaded levels, in an array of that very type.
		public static Object[] FindObjectsOfType(Type type) {
			var found = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
			var typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object {
		public string name;
		internal bool active = true, kept;
		internal List<Component> components = new List<Component>();

		public Transform transform { get; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			// Only sets the flag. Unity also sends OnEnable or OnDisable and, on first activation,
			// Awake.
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			// No Awake is sent here (Engine.Load sends it later for a level's scripts); Unity
			// awakes a script added to an active object at once.
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		internal IEnumerable<T> GetComponentsInChildren<T>() where T : Component {
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));
		}

		// Only active objects are found.
		public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
		public Renderer renderer => gameObject.GetComponent<Renderer>();

		internal override bool alive => !destroyed && gameObject.alive;
	}

	public class Behaviour : Component {
		bool on = true;

		// Switching off sends OnDisable.
		public bool enabled {
			get { return on; }
			set {
				// Turning a script on sends no OnEnable here, unlike Unity.
				if (on && !value) {
					on = false;
					Engine.Send(this, "OnDisable");
				}
				on = value;
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public static void print(object message) {
			Console.WriteLine(message);
		}
	}

	public class Transform : Component {
		internal Transform parent;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 forward {
			get { return rotation * new Vector3(0, 0, 1); }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right => rotation * Vector3.right;

		public Vector3 eulerAngles {
			set { rotation = Quaternion.Euler(value); }
		}

		public Transform root => parent == null ? this : parent.root;

		// A direct child by name.
		public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);

		public Transform GetChild(int index) => children[index];

		// About an axis of its own.
		public void Rotate(Vector3 axis, float angle) {
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void LookAt(Vector3 point) {
			forward = point - position;
		}

		// Keeps the world position and rotation.
		public void SetParent(Transform newParent) {
			var p = position;
			var r = rotation;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = p;
			rotation = r;
		}
	}

	/// <summary>
	/// main takes the first camera on an active object, with no check of the MainCamera tag or of
	/// enabled, unlike Unity.
	/// </summary>
	public class Camera : Behaviour {
		// The first active camera.
		public static Camera main => FindObjectOfType(typeof(Camera)) as Camera;

		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Engine.screenWidth, p.y * Engine.screenHeight, p.z);
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Engine.screenWidth, p.y / Engine.screenHeight, p.z);
	}

	/// <summary>
	/// isVisible here is true for any position in front of a camera, with no view frustum as in
	/// Unity.
	/// </summary>
	public class Renderer : Component {
		// In front of a camera.
		public bool isVisible => FindObjectsOfType(typeof(Camera)).Cast<Camera>().Any(c => Num.Vector3.Dot(c.transform.forward.N, (transform.position - c.transform.position).N) > 0);
	}

	public enum ForceMode { VelocityChange }

	public class Rigidbody : Component {
		public Vector3 velocity;

		// VelocityChange: the force is added to the velocity as it is.
		public void AddForce(Vector3 force, ForceMode mode) {
			velocity += force;
		}
	}

	public class BoxCollider : Component {
		public Vector3 center, size;
	}

	public struct RaycastHit {
		public Vector3 point;
	}

	public class Collision {
		public Vector3 relativeVelocity;
	}

	public static class Physics {
		static Vector3 gravity = new Vector3(0, -9.81f, 0);
		// How far a body stops short of what it hits.
		const float skin = 0.01f;

		/// <summary>
		/// The nearest hit on an active BoxCollider that the ray enters within maxDistance.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			var dir = direction.normalized;
			bool hit = false;
			foreach (BoxCollider b in Object.FindObjectsOfType(typeof(BoxCollider))) {
				var turn = Quaternion.Inverse(b.transform.rotation);
				var o = (turn * (origin - b.transform.position) - b.center).N;
				var d = (turn * dir).N;
				var half = b.size.N / 2;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near > 0 && near <= far && near <= maxDistance) {
					maxDistance = near;
					hit = true;
					hitInfo.point = origin + dir * near;
				}
			}
			return hit;
		}

		/// <summary>
		/// Gravity, then the move; a body that the move carries into a BoxCollider stops there and
		/// its scripts get OnCollisionEnter.
		/// </summary>
		internal static void Step(Rigidbody body) {
			// A hit stops the body dead with no bounce. OnCollisionEnter goes only to the body's
			// scripts and not to the collider's as in Unity, and collider sizes ignore the
			// transform's scale.
			body.velocity += gravity * Engine.step;
			var move = body.velocity * Engine.step;
			RaycastHit hit;
			if (move.magnitude > 0 && Raycast(body.transform.position, move, out hit, move.magnitude + skin)) {
				body.transform.position = hit.point - move.normalized * skin;
				var c = new Collision { relativeVelocity = body.velocity };
				body.velocity = Vector3.zero;
				foreach (var m in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
					Engine.Send(m, "OnCollisionEnter", c);
			} else {
				body.transform.position += move;
			}
		}
	}

	public enum KeyCode { Space }

	public struct Touch {
		public Vector2 position;
		public int fingerId;
	}

	public static class Input {
		public static float GetAxis(string axisName) {
			float v;
			// The set value comes back at once, with none of Unity's axis smoothing.
			return Engine.axes.TryGetValue(axisName, out v) ? v : 0;
		}

		public static int touchCount => Engine.touches.Count;
		public static Touch[] touches => Engine.touches.ToArray();

		// True only in the frame in which the key goes down or up.
		public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.up.Contains(key);
	}

	public static class Application {
		public static bool isEditor => Engine.editor;
		public static string loadedLevelName { get; internal set; }

		public static void Quit() {
			// Quits in the editor too, where Unity ignores Quit.
			Engine.quit = true;
		}

		public static void LoadLevel(string name) {
			Engine.Load(name);
		}
	}
}
