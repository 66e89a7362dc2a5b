// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform, RectTransform). The engine can't be had here; this keeps the members
// the scripts use. Scenes are not written, so an element a script looks up and the scene lacks is
// made on demand as a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Keeps GameObjects, their component lists and a Transform tree, and registers each new object
	/// with Engine so that liveness and awakening follow its scene and active state. Instantiate
	/// runs in two passes: CloneTree builds the copies and a map from each original to its copy,
	/// then CopyFields writes field values through that map so references within the tree point at
	/// the copies.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		private string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : false; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
			var map = new Dictionary<object, object>();
			GameObject clone = Cloner.CloneTree(source, map, parent);
			clone.name = source.name + "(Clone)";
			Cloner.CopyFields(map);
			Engine.AwakeTree(clone);
			return (T)map[original];
		}

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t) { Engine.ScheduleDestroy(o, t); }
		public static void print(object message) { Debug.Log(message); }

		public static Object FindObjectOfType(Type type)
		{
			return Engine.LiveObjects().SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Scene.Data scene;
		internal readonly long serial;
		private bool active = true;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			serial = Engine.NextSerial();
			scene = Engine.SceneForNew();
			// Unity gives a new GameObject a plain Transform, not a RectTransform.
			transform = new RectTransform();
			transform.Attach(this);
			components.Add(transform);
			Engine.Register(this);
		}

		internal GameObject(string name, Scene.Data scene) : this(name) { this.scene = scene; }

		internal Scene.Data Scene { get { return transform.root.gameObject.scene; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			// Unity calls OnEnable or OnDisable on every toggle; here only activation does
			// anything, and it awakens the tree once.
			if (value)
				Engine.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			components.Add(c);
			Placeholders.Fill(c);
			if (Engine.IsLive(this))
				Engine.AwakeComponent(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			// A missing component is added and returned, where Unity returns null.
			return AddComponent(type);
		}

		public bool TryGetComponent<T>(out T component) where T : Component
		{
			component = components.OfType<T>().FirstOrDefault(c => !c.destroyed);
			return component != null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			T[] found = components.OfType<T>().Where(c => !c.destroyed).ToArray();
			// Never empty: one component is added, where Unity returns an empty array.
			return found.Length > 0 ? found : new T[] { GetComponent<T>() };
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)FindInChildren(typeof(T)) ?? AddComponent<T>();
		}

		private Component FindInChildren(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			foreach (Transform child in transform.children)
				if (child.gameObject.activeSelf && !child.destroyed)
				{
					Component found = child.gameObject.FindInChildren(type);
					if (found != null)
						return found;
				}
			return null;
		}

		public static GameObject Find(string name)
		{
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal bool awakened, started, enabledCalled;

		public GameObject gameObject { get; private set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		internal void Attach(GameObject go) { gameObject = go; }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting this calls no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTF;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			// Adds only the parent's position and ignores the rotation and scale that Unity
			// applies.
			get { return parentTF == null ? localPosition : parentTF.position + localPosition; }
			set { localPosition = parentTF == null ? value : value - parentTF.position; }
		}

		public Transform parent { get { return parentTF; } set { SetParent(value); } }

		public Transform root { get { return parentTF == null ? this : parentTF.root; } }

		public int childCount { get { return children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentTF != null)
				parentTF.children.Remove(this);
			parentTF = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
				position = world;
		}

		public void SetAsLastSibling()
		{
			if (parentTF == null)
				return;
			parentTF.children.Remove(this);
			parentTF.children.Add(this);
		}

		public void Translate(Vector3 translation) { localPosition = localPosition + translation; }

		/// <summary>Missing children are made on demand, as blank placeholders.</summary>
		public Transform GetChild(int index)
		{
			// Makes blank children up to the index, where Unity throws for an index out of range.
			while (children.Count <= index)
				Placeholders.Child(this, "Child" + children.Count);
			return children[index];
		}

		/// <summary>Finds a child by name or path; a missing one is made on demand.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed) ?? Placeholders.Child(t, part);
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public class Sprite : Object { }

	/// <summary>Makes the blank placeholders that stand in for what the unwritten scenes would hold.</summary>
	internal static class Placeholders
	{
		internal static Transform Child(Transform parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			if (Engine.IsLive(go))
				Engine.AwakeTree(go);
			return go.transform;
		}

		/// <summary>Each null public field of an engine object type gets a child holding that type.</summary>
		internal static void Fill(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object value = f.GetValue(c);
				if (value == null)
				{
					object made = Make(f.FieldType, c.transform, f.Name);
					if (made != null)
						f.SetValue(c, made);
				}
				else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
				{
					for (int i = 0; i < array.Length; i++)
						if (array.GetValue(i) == null)
							array.SetValue(Make(f.FieldType.GetElementType(), c.transform, f.Name + i), i);
				}
			}
		}

		private static object Make(Type type, Transform parent, string name)
		{
			if (type == typeof(GameObject))
				return Child(parent, name).gameObject;
			if (typeof(Transform).IsAssignableFrom(type))
				return Child(parent, name);
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				return Child(parent, name).gameObject.GetComponent(type);
			if (type == typeof(Sprite))
				return new Sprite { name = name };
			return null;
		}
	}

	/// <summary>Instantiate: copies an object with its children, components and field values.</summary>
	internal static class Cloner
	{
		internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map, Transform parent)
		{
			Scene.Data scene = parent != null ? parent.gameObject.Scene : Engine.SceneForNew();
			var go = new GameObject(source.name, scene);
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			((RectTransform)go.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children.ToList())
				if (!child.destroyed)
					CloneTree(child.gameObject, map, go.transform);
			return go;
		}

		internal static void CopyFields(Dictionary<object, object> map)
		{
			foreach (var pair in map.ToList())
			{
				if (!(pair.Key is Component) || pair.Key is Transform)
					continue;
				// Copies all public and private fields, where Unity copies only serialized ones,
				// and gives UnityEvents back empty, without the persistent listeners Unity copies.
				for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			}
		}

		private static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (value is Events.UnityEventBase)
				return Activator.CreateInstance(value.GetType());
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			if (value is IDictionary dict)
			{
				var copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry e in dict)
					copy[e.Key] = e.Value;
				return copy;
			}
			return value;
		}
	}
}
