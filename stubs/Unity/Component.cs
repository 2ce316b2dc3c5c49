// Stand-in for Unity's Component, Behaviour and MonoBehaviour. Holds only what the scripts call; runs headless:
// Host calls the scripts' lifecycle methods (Awake, Start, Update, LateUpdate, OnGUI...) by reflection.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }

		// Built-in components that act over time override this; Host calls it each frame after LateUpdate.
		internal virtual void EngineUpdate() { }

		// Instantiate's copy of a built-in component: every instance field declared below Component.
		internal virtual void CopyFrom(Component source)
		{
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(this, f.GetValue(source));
		}
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get { return on; }
			set { if (on == value) return; on = value; if (this is MonoBehaviour mb && go.Live && mb.awoken) Host.Call(mb, value ? "OnEnable" : "OnDisable"); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Coroutine.Start(this, routine); }
	}
}
