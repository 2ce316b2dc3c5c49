// Part of the Unity stand-in: drawing is not rebuilt. TextMesh, renderers and materials keep the values the scripts
// set (text, colours, offsets); GUI draws nothing (Host.Drawn shows what it was given); Camera maps the screen onto
// its view for picking.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void Apply() { }
		internal override Object Copy() { var t = (Texture2D)base.Copy(); t.pixels = (Color[])pixels.Clone(); return t; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Shader shader;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}
		internal override Object Copy() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 o) ? o : Vector2.zero; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared, own;

		public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }
		// Reading gives this renderer's own instance, copied from the shared material on first use, as Unity does
		// (a blank one when the host gave the renderer no material: missing art is a placeholder).
		public Material material
		{
			get
			{
				if (own == null) shared = own = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null);
				return own;
			}
			set { sharedMaterial = value; }
		}

		internal override void CopyFrom(Component source)
		{
			base.CopyFrom(source);
			if (own != null) shared = own = new Material(own);
		}

		// World box of the drawn thing: a text is half a unit wide per character and a unit high per line; a mesh is a unit cube.
		public Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one;
				TextMesh tm = GetComponent<TextMesh>();
				if (tm != null)
				{
					string[] lines = (tm.text ?? "").Split('\n');
					int longest = 0;
					foreach (string l in lines) longest = Math.Max(longest, l.Length);
					size = new Vector3(longest * 0.5f, lines.Length, 0);
				}
				var b = new Bounds(transform.TransformPoint(Vector3.zero), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f))));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public static class RenderSettings
	{
		public static bool fog;
	}

	public static class GUI
	{
		internal static readonly List<Texture> drawn = new List<Texture>();
		public static void DrawTexture(Rect position, Texture image) { drawn.Add(image); }
	}

	// A perspective camera looking along its transform's forward; the screen is Screen.width x Screen.height pixels.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (go.camera != null && go.camera.enabled) return go.camera;
				return null;
			}
		}

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = (2 * position.x / Screen.width - 1) * TanHalf * Aspect, y = (2 * position.y / Screen.height - 1) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		// Pixels from the bottom left, and z the distance along the camera's forward.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((v.x / v.z / (TanHalf * Aspect) + 1) * Screen.width / 2, (v.y / v.z / TanHalf + 1) * Screen.height / 2, v.z);
		}
	}
}
