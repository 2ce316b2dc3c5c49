// Stand-in for Unity's script runtime (Boo.Lang.dll, UnityScript.Lang.dll): holds only what the scripts call.
using System;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Boo's ==: same object or both null, numbers by value, else Equals (which a destroyed Unity object may override)
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs) return true;
			if (lhs == null) return rhs.Equals(lhs);
			if (rhs == null) return lhs.Equals(rhs);
			if (IsNumber(lhs) && IsNumber(rhs))
				return IsReal(lhs) || IsReal(rhs) ? Convert.ToDouble(lhs) == Convert.ToDouble(rhs) : Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
			return lhs.Equals(rhs);
		}

		static bool IsNumber(object o)
		{
			TypeCode c = Type.GetTypeCode(o.GetType());
			return c >= TypeCode.SByte && c <= TypeCode.Decimal;
		}

		static bool IsReal(object o) { return o is float || o is double; }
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
