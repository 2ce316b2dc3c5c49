// Stand-in for Unity's script runtime (Boo.Lang.dll, UnityScript.Lang.dll): holds only what the scripts call.
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Boo's ==: same object or both null, else Equals (which a destroyed Unity object overrides)
		public static bool EqualityOperator(object lhs, object rhs)
		{
			return lhs == rhs || (lhs != null ? lhs.Equals(rhs) : rhs.Equals(lhs));
		}
	}
}

namespace UnityScript.Lang
{
	public class Array
	{
		readonly List<object> items;

		public Array(params object[] items) { this.items = new List<object>(items); }

		public int length { get { return items.Count; } }

		public object this[int index] { get { return items[index]; } set { items[index] = value; } }

		public int push(object value)
		{
			items.Add(value);
			return items.Count;
		}

		public object pop()
		{
			object last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return last;
		}
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value); }
	}
}
