// Stand-in for the Unity engine (UnityEngine): Object (identity, null-equality of destroyed objects, Instantiate, Destroy, Find) and Resources. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, NotEditable = 8, HideAndDontSave = 61 }

	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed, dontDestroy;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return o is Object x ? x == this : o == null && !this; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			if (!target) return;
			target.dontDestroy = true;
			if (target is Component c) c.gameObject.transform.root.gameObject.dontDestroy = true;
			else if (target is GameObject g) g.transform.root.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation); }

		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		/// <summary>Live objects of the type on active game objects (no assets, no inactive objects), in creation order.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			var arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = ++lastId; o.dontDestroy = false; return o; }
	}

	public static class Resources
	{
		/// <summary>Live game objects of the type, inactive ones and assets (prefabs) too.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var found = new List<T>();
			// Only the game objects in these lists are tested against T, never their components,
			// so a component type finds nothing in this stub, whereas Unity's FindObjectsOfTypeAll
			// also returns components, including those on inactive objects and prefabs.
			foreach (var list in new[] { Engine.objects, Engine.prefabs })
				foreach (var g in list) if (!g.destroyed && g is T t) found.Add(t);
			return found.ToArray();
		}
	}
}
