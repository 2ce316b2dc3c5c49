// Stand-in for Unity's GameObject: components, active state, tag, Find, SendMessage. Holds only what the scripts
// call; runs headless, driven by Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, keep, asset;
		Transform t;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag that
		/// is not defined in the tag manager is set. FindGameObjectsWithTag likewise returns an
		/// empty array for an unknown tag, where Unity throws.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			asset = !live;
			t = (Transform)Attach(new Transform());
			Host.objects.Add(this);
		}

		public Transform transform { get { return t; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (t.p == null || t.p.gameObject.activeInHierarchy); } }
		internal bool IsAsset { get { return asset || t.p != null && t.p.gameObject.IsAsset; } }
		internal bool Live { get { return !destroyed && !IsAsset && activeInHierarchy; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		internal Component Attach(Component c) { c.go = this; comps.Add(c); return c; }

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (Live) Host.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (IsAsset || destroyed) return;
			if (!was && activeInHierarchy) Host.WakeTree(this);
			else if (was && !activeInHierarchy) Host.SleepTree(this);
		}

		// Makes a finished clone part of the scene (Instantiate).
		internal void Activate()
		{
			asset = false;
			foreach (Transform k in t.kids) k.gameObject.Activate();
			if (t.p == null && Live) Host.WakeTree(this);
		}

		public void SendMessage(string methodName) { Host.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Host.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Host.Send(this, methodName, null, options); }

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Host.objects)
			{
				if (!go.Live || go.name != path[path.Length - 1]) continue;
				Transform x = go.t;
				int i = path.Length - 1;
				while (i > 0 && x.p != null && x.p.name == path[i - 1]) { x = x.p; i--; }
				if (i == 0 && (path.Length == 1 || x.p == null)) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var r = new List<GameObject>();
			foreach (GameObject go in Host.objects) if (go.Live && go.tag == tag) r.Add(go);
			return r.ToArray();
		}
	}
}
