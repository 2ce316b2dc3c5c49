// Stand-in for Unity's UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectsOfType. Holds only what the scripts call; runs headless, driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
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

		// A copy of a non-GameObject asset (Material...); parts override where a shallow copy would share state.
		internal virtual Object Copy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Clone(original, null, default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? pos, Quaternion rot)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) { Object o = original.Copy(); o.name = original.name + "(Clone)"; o.destroyed = false; return o; }
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(go, map);
			copy.name = go.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is MonoBehaviour mb) { CopyFields(pair.Key, mb, mb.GetType(), map, 0); mb.on = ((MonoBehaviour)pair.Key).on; }
				else if (pair.Value is Component c && !(c is Transform)) c.CopyFrom((Component)pair.Key);
			Transform t = copy.transform;
			t.lp = go.transform.position; t.lr = go.transform.rotation; t.ls = go.transform.lossyScale;
			if (pos.HasValue) { t.lp = pos.Value; t.lr = rot; }
			copy.Activate();
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, self = src.self };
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
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), true) : f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)) list.Add(f);
			return fieldCache[type] = list.ToArray();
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
			if (go) go.keep = true;
		}

		public static Object[] FindObjectsOfType(Type type) { return Host.Find(type, false); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
