// Part of the Unity stand-in: drawing is not rebuilt. TextMesh, renderers and materials keep the values the scripts
// set (text, colours, offsets); GUI draws nothing (Host.Drawn shows what it was given); Camera maps the screen onto
// its view for picking.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object { }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		readonly Color[] pixels;
		readonly int width;
		public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material(Shader shader) { }
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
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
				return transform.WorldBox(Vector3.zero, size);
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
		const float TanHalf = 0.577350269f; // tan(30 degrees): Unity's default field of view, 60 degrees
		float Aspect { get { return (float)Screen.width / Screen.height; } }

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
