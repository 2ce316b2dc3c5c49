// Stand-in for Unity's UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectsOfType. Holds only what the scripts call; runs headless, driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate copies only public, non-readonly instance fields of a serializable type,
	/// remapping references into the cloned tree; unlike Unity, a private field marked for
	/// serialization is not copied.
	/// </summary>
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		// The scripts instantiate only GameObjects.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			// Unlike Unity, which clones a component's whole GameObject and returns the copied
			// component, passing a Component here throws InvalidCastException.
			var go = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(go, map);
			copy.name = go.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is MonoBehaviour mb) { CopyFields(pair.Key, mb, mb.GetType(), map, 0); mb.on = ((MonoBehaviour)pair.Key).on; }
				else if (pair.Value is Component c && !(c is Transform)) c.CopyFrom((Component)pair.Key);
			Transform t = copy.transform;
			t.lp = position; t.lr = rotation; t.ls = go.transform.lossyScale;
			copy.Activate();
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, self = src.self };
			map[src] = go;
			Transform s = src.transform, t = go.transform;
			map[s] = t;
			t.lp = s.lp; t.lr = s.lr; t.ls = s.ls;
			foreach (Component c in src.comps)
				if (!(c is Transform)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform k in s.kids) CloneTree(k.gameObject, map).transform.Attach(t);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Serialized(Type type)
		{
			if (!fieldCache.TryGetValue(type, out FieldInfo[] fs))
				fieldCache[type] = fs = Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public),
					f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), true) && Serializable(f.FieldType));
			return fs;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine") return t.IsValueType;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Serialized(type)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) return v is Object o && map.TryGetValue(o, out Object m) ? m : v;
			if (t == typeof(string)) return v ?? "";
			if (t.IsArray)
			{
				var a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a == null ? 0 : a.Length);
				for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
				return r;
			}
			if (t.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (object e in (IList)v) r.Add(CopyValue(e, t.GetGenericArguments()[0], map, depth));
				return r;
			}
			if (t.IsPrimitive || t.IsEnum || t.Namespace == "UnityEngine" || depth > 7) return v;
			object c = Activator.CreateInstance(t, true);
			if (v != null) CopyFields(v, c, t, map, depth + 1);
			return c;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Host.destroyQueue.Add((Time.timeD + t, obj)); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Any GameObject is kept here, a child included; Unity keeps only root objects and
			// warns for others.
			if (go) go.keep = true;
		}

		public static Object[] FindObjectsOfType(Type type) { return Host.Find(type, false); }
	}
}
