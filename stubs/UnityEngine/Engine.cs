// Stand-in for Unity's player loop, scene loading and Instantiate: not Unity. Engine.Frame(step) runs
// one frame: a pending scene load, then Start, pointer drags, Update, coroutines, LateUpdate, and the
// objects destroyed in the frame. Awake, Start, Update, LateUpdate and OnMouseDrag are found by name,
// private ones too. OnMouseDrag: the pointer is the Submit button; a press is on an object when the
// pointer's world point lies within half a unit (times the object's scale) of its position on x and y.
// A prefab is an object taken out of the scene by Engine.Prefab: it gets no calls, and its copies
// take its active flag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static Action pendingScene;
		static bool building;
		static GameObject dragged;

		internal static void Register(GameObject go)
		{
			go.inScene = true;
			objects.Add(go);
		}

		// Takes an object and its children out of the scene: a prefab.
		public static void Prefab(GameObject root)
		{
			foreach (var go in Tree(root))
			{
				go.inScene = false;
				objects.Remove(go);
			}
		}

		static IEnumerable<GameObject> Tree(GameObject root) => new[] { root }.Concat(root.transform.children.SelectMany(c => Tree(c.gameObject)));

		internal static IEnumerable<Object> Live()
		{
			foreach (var go in objects.Where(o => o.activeInHierarchy).ToList())
			{
				yield return go;
				foreach (var c in go.components) yield return c;
			}
		}

		// Awake for each behaviour that is now active in the scene and has not had it.
		internal static void Wake(GameObject root)
		{
			if (building || !root.inScene) return;
			foreach (var go in Tree(root).Where(g => g.activeInHierarchy).ToList())
				foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
				{
					b.awoken = true;
					Call(b, "Awake");
				}
		}

		public static void Frame(float step)
		{
			if (pendingScene != null) LoadScene();
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			var routines = coroutines.ToList();
			var list = Live().OfType<MonoBehaviour>().Where(b => b.awoken).ToList();
			foreach (var b in list.Where(b => Active(b) && !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			Drag();
			foreach (var b in list.Where(Runs)) Call(b, "Update");
			foreach (var r in routines)
				if (!Runs(r.Key) || !r.Value.MoveNext()) coroutines.Remove(r);
			foreach (var b in list.Where(Runs)) Call(b, "LateUpdate");
			foreach (var obj in toDestroy.ToList()) Kill(obj);
			toDestroy.Clear();
			Input.down.Clear();
		}

		static bool Active(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;
		static bool Runs(MonoBehaviour b) => Active(b) && b.started;

		static void Drag()
		{
			var cam = Camera.main;
			if (!Input.GetButton("Submit") || cam == null)
			{
				dragged = null;
				return;
			}
			Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
			if (Input.GetButtonDown("Submit"))
				dragged = objects.FirstOrDefault(go => go.activeInHierarchy && Hit(go.transform, p) && go.components.Any(c => Method(c.GetType(), "OnMouseDrag") != null));
			if (dragged)
				foreach (var b in dragged.components.OfType<MonoBehaviour>().Where(Runs)) Call(b, "OnMouseDrag");
		}

		static bool Hit(Transform t, Vector3 p) => Math.Abs(p.x - t.position.x) <= t.localScale.x / 2 && Math.Abs(p.y - t.position.y) <= t.localScale.y / 2;

		static MethodInfo Method(Type type, string name)
		{
			for (; type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				var m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}

		static void Call(MonoBehaviour b, string name)
		{
			try
			{
				Method(b.GetType(), name)?.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		static void Kill(Object obj)
		{
			if (obj is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			var root = (GameObject)obj;
			root.transform.SetParent(null);
			foreach (var go in Tree(root))
			{
				go.destroyed = true;
				go.components.ForEach(x => x.destroyed = true);
				objects.Remove(go);
			}
		}

		// Ends the scene's objects, but those kept by DontDestroyOnLoad, then builds the next scene and
		// wakes it once every object exists.
		static void LoadScene()
		{
			var build = pendingScene;
			pendingScene = null;
			foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) Kill(go);
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (var go in objects.ToList()) Wake(go);
		}

		// Copies the hierarchy and every component's public fields; fields that point into the copied
		// hierarchy point into the copy, and arrays are copied.
		internal static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object
		{
			var root = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = Copy(root, map, null);
			copy.name = root.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform))
					for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
						foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
							f.SetValue(pair.Value, Map(f.GetValue(from), map));
			copy.transform.SetParent(parent);
			place?.Invoke(copy.transform);
			Wake(copy);
			return (T)map[original];
		}

		static GameObject Copy(GameObject from, Dictionary<Object, Object> map, Transform parent)
		{
			var go = from.transform is RectTransform ? new GameObject(from.name, typeof(RectTransform)) : new GameObject(from.name);
			go.active = from.active;
			map[from] = go;
			map[from.transform] = go.transform;
			go.transform.localPosition = from.transform.localPosition;
			go.transform.rotation = from.transform.rotation;
			go.transform.localScale = from.transform.localScale;
			go.transform.SetParent(parent);
			foreach (var c in from.components.Where(c => !(c is Transform)))
				map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
			foreach (var child in from.transform.children) Copy(child.gameObject, map, go.transform);
			return go;
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var c) ? c : o;
			if (!(value is Array a)) return value;
			var copy = (Array)a.Clone();
			for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
			return copy;
		}
	}
}
