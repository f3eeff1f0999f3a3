// Stand-in for the Unity engine (UnityEngine): GameObject (components, active state, tags, layers, Find, messages). Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab, selfActive = true;
		Transform tr;
		/// <summary>
		/// A plain field here, so any string is accepted; in Unity, assigning a tag that is not
		/// defined in the tag manager throws a UnityException.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; tr = new Transform(); Attach(tr); Engine.Register(this); }
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		public bool CompareTag(string tag) { return this.tag == tag; }
		/// <summary>The scene the object lies in; not valid for an asset (prefab).</summary>
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(!isPrefab); } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Engine.RefreshTree(tr);
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which applies the values the clip holds at the
		/// given time to this object.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time) { }

		// Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return tr;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { var t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return Collect(type, false, false, false); }
		public T[] GetComponents<T>() { return (T[])(object)GetComponents(typeof(T)); }
		public Component GetComponentInChildren(Type type) { var a = Collect(type, true, false, true); return a.Length > 0 ? a[0] : null; }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect(type, true, includeInactive, false); }
		public T[] GetComponentsInChildren<T>() { return (T[])(object)GetComponentsInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])(object)GetComponentsInChildren(typeof(T), includeInactive); }

		/// <summary>Components of the type on this object (and, with children, on its descendants depth-first; inactive ones only when asked).</summary>
		Component[] Collect(Type type, bool children, bool includeInactive, bool first)
		{
			var found = new List<Component>();
			foreach (var t in children ? tr.Descendants() : new List<Transform> { tr })
			{
				if (children && !includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) { found.Add(c); if (first) break; }
				if (first && found.Count > 0) break;
			}
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Component[])arr;
		}

		// Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Deliver(new List<GameObject> { this }, methodName, value, options); }
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			var list = new List<GameObject>();
			for (var t = tr; t != null; t = t.parent) list.Add(t.gameObject);
			Engine.Deliver(list, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			var list = new List<GameObject>();
			foreach (var t in tr.Descendants()) list.Add(t.gameObject);
			Engine.Deliver(list, methodName, value, options);
		}
		/// <summary>Sends an engine event (trigger, collision ...) to the awake behaviours of this active object; never complains.</summary>
		internal void SendEngineMessage(string name, object arg) { Engine.Deliver(new List<GameObject> { this }, name, arg, SendMessageOptions.DontRequireReceiver); }

		// Finding
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var g in Engine.objects)
			{
				if (g.destroyed || g.name != parts[0] || (rooted && g.tr.parent != null) || !g.activeInHierarchy) continue;
				if (parts.Length == 1) return g;
				var t = g.tr.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		/// <summary>
		/// A tag that no object carries gives an empty array here, and FindWithTag gives null, even
		/// when the tag is not defined. Unity throws a UnityException for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (var g in Engine.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) found.Add(g);
			return found.ToArray();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly bool valid;
		internal Scene(bool valid) { this.valid = valid; }
		public bool IsValid() { return valid; }
	}
}
