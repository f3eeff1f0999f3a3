// Stand-in for the UnityScript runtime library (UnityScript.Lang): a small stand-in, not the real library.
// Array: the dynamic list of UnityScript; Extensions: the helpers that UnityScript-converted code calls.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		List<object> items;

		// An array passed in gives its elements (as in UnityScript's new Array(builtinArray)).
		public Array(params object[] values) { items = new List<object>(values ?? new object[0]); }

		public int length { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index]; }
		}
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
	}
}
