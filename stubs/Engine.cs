// Stand-in for the Unity engine: the engine's own part, which the host (the example, the tests)
// drives and src/ never sees. It holds the levels that may be loaded, runs a frame, and takes the
// input and screen of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn {

	public static class Engine {
		// Each level's name and what builds its objects, as its scene holds them.
		public static List<(string name, Action build)> levels = new List<(string name, Action build)>();
		public static float screenWidth = 800, screenHeight = 480;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static List<Touch> touches = new List<Touch>();
		public static bool editor, quit;
		// The length of a frame. Physics steps stay 0.02 s, so a frame may run none, or several.
		public static float frameTime = 0.02f;
		public const float step = 0.02f;
		static float unstepped;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static void Press(KeyCode key) {
			down.Add(key);
		}

		public static void Release(KeyCode key) {
			up.Add(key);
		}

		/// <summary>
		/// Holds the object outside the levels, as a prefab asset: not found, updated, hit or
		/// removed by a load until Instantiate puts a copy in.
		/// </summary>
		public static void Prefab(GameObject g) {
			Drop(g, false);
		}

		internal static void Drop(GameObject g, bool destroy) {
			g.destroyed |= destroy;
			objects.Remove(g);
			foreach (var child in g.transform.children)
				Drop(child.gameObject, destroy);
		}

		static readonly Dictionary<FieldInfo, object> firsts = new Dictionary<FieldInfo, object>();

		/// <summary>
		/// A fresh start of the program: no objects, every static of this stand-in back to its first
		/// value (a new, empty list or the like where it has one) and every static of the scripts
		/// cleared.
		/// </summary>
		public static void Reset() {
			var stubs = typeof(Engine).Assembly;
			if (firsts.Count == 0)
				foreach (var f in Statics(stubs.GetTypes()))
					firsts[f] = f.GetValue(null);
			foreach (var p in firsts)
				p.Key.SetValue(null, p.Value?.GetType().GetConstructor(Type.EmptyTypes) == null ? p.Value : Activator.CreateInstance(p.Value.GetType()));
			var scripts = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
				.SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(MonoBehaviour)));
			foreach (var f in Statics(scripts))
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}

		static IEnumerable<FieldInfo> Statics(IEnumerable<Type> types) {
			return types.Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral && !f.IsInitOnly);
		}

		/// <summary>
		/// As in Unity: what DontDestroyOnLoad did not keep goes; the level's objects are made;
		/// then Awake, then OnLevelWasLoaded to every script (not for the first level); Start
		/// comes with the next frame.
		/// </summary>
		internal static void Load(string name) {
			int index = levels.FindIndex(l => l.name == name);
			bool first = Application.loadedLevelName == null;
			foreach (var g in objects.ToArray())
				if (g.transform.parent == null && !g.kept)
					Drop(g, true);
			Application.loadedLevelName = name;
			levels[index].build();
			foreach (var m in Scripts())
				Awake(m);
			if (!first)
				foreach (var m in Scripts())
					if (m)
						Send(m, "OnLevelWasLoaded", index);
		}

		internal static void Awake(MonoBehaviour m) {
			if (m && !m.awoken) {
				m.awoken = true;
				Send(m, "Awake");
			}
		}

		/// <summary>
		/// One frame of frameTime: Start for scripts not yet started, FixedUpdate and the physics
		/// step for each 0.02 s that has come, Update, LateUpdate.
		/// </summary>
		public static void Frame() {
			foreach (var m in Scripts())
				if (Runs(m) && !m.started) {
					m.started = true;
					Send(m, "Start");
				}
			for (unstepped += frameTime; unstepped > step - 1e-6f; unstepped -= step) {
				Each("FixedUpdate");
				foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
					Physics.Step(body);
			}
			Each("Update");
			Each("LateUpdate");
			down.Clear();
			up.Clear();
		}

		static MonoBehaviour[] Scripts() => (MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour));

		static bool Runs(MonoBehaviour m) => m && m.enabled && m.gameObject.activeInHierarchy;

		static void Each(string message) {
			foreach (var m in Scripts())
				if (Runs(m) && m.started)
					Send(m, message);
		}

		// Calls a script's method by name, private ones too, with the arguments it takes.
		internal static void Send(Object target, string message, params object[] args) {
			var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				return;
			try {
				method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				// As in Unity, the error goes to the console and the frame goes on.
				Console.WriteLine(e.InnerException);
			}
		}
	}
}
