// Stand-in for the game engine's graphics types (Unity 4 API): textures with real pixels (decoded
// by StbImageSharp), render textures that read the camera device's frame, materials, shaders,
// renderers, meshes, cameras, the screen and the immediate-mode GUI. Nothing is drawn: the player's
// `show` command is the renderer.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}

	/// <summary>Pixels kept as Color[], bottom row first as in the engine.</summary>
	public class Texture2D : Texture
	{
		internal Color[] pixeles;
		public TextureFormat format;

		public Texture2D(int ancho, int alto) : this(ancho, alto, TextureFormat.RGBA32, true) { }

		public Texture2D(int ancho, int alto, TextureFormat formato, bool mipmap)
		{
			format = formato;
			Redimensionar(ancho, alto);
		}

		public void Redimensionar(int ancho, int alto)
		{
			width = ancho;
			height = alto;
			pixeles = new Color[ancho * alto];
		}

		/// <summary>Decodes a PNG or JPEG and takes its size.</summary>
		public bool LoadImage(byte[] datos)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(datos, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { Redimensionar(8, 8); return false; }
			Redimensionar(img.Width, img.Height);
			for (int y = 0; y < img.Height; y++)
				for (int x = 0; x < img.Width; x++)
				{
					int i = ((img.Height - 1 - y) * img.Width + x) * 4;
					pixeles[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			return true;
		}

		public Color[] GetPixels() { return (Color[])pixeles.Clone(); }
		/// <summary>
		/// The mip argument is ignored, so every level gives the full-size pixels. Unity returns
		/// the pixels of the requested mip level instead.
		/// </summary>
		public Color[] GetPixels(int mip) { return GetPixels(); }
		public void SetPixels(Color[] colores) { Array.Copy(colores, pixeles, pixeles.Length); }
		public void SetPixels(Color[] colores, int mip) { SetPixels(colores); }
		/// <summary>
		/// Coordinates outside the texture are always clamped to the edge, whatever wrapMode says.
		/// Unity repeats them when wrapMode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(width - 1, x));
			y = Math.Max(0, Math.Min(height - 1, y));
			return pixeles[y * width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Mezcla(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color b = Mezcla(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Mezcla(a, b, ty);
		}

		static Color Mezcla(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		/// <summary>Copies from RenderTexture.active into this texture at (x, y).</summary>
		public void ReadPixels(Rect origen, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			Color[] fuente = rt.Leer();
			for (int y = 0; y < (int)origen.height; y++)
				for (int x = 0; x < (int)origen.width; x++)
				{
					int sx = (int)origen.x + x, sy = (int)origen.y + y, dx = destX + x, dy = destY + y;
					if (sx < rt.width && sy < rt.height && dx < width && dy < height)
						pixeles[dy * width + dx] = fuente[sy * rt.width + sx];
				}
		}

		/// <summary>
		/// This does nothing, because SetPixels already wrote to the array that readers see. In
		/// Unity, pixel changes reach the GPU only after Apply.
		/// </summary>
		public void Apply() { }
	}

	/// <summary>Reading it gives the camera device's current frame scaled to its size.</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int ancho, int alto, int profundidad) { width = ancho; height = alto; }

		internal Color[] Leer()
		{
			Texture2D frame = CameraDevice.Instance.Frame();
			Color[] salida = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					salida[y * width + x] = frame.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
			return salida;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string nombre)
		{
			// Any name gives a shader here, and asking again gives the same one. Unity returns
			// null for a shader name it can't find.
			if (!shaders.ContainsKey(nombre)) shaders[nombre] = new Shader { name = nombre };
			return shaders[nombre];
		}
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Texture> texturas = new Dictionary<string, Texture>();
		public Material(Shader shader) { this.shader = shader; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Texture GetTexture(string nombre) { Texture t; texturas.TryGetValue(nombre, out t); return t; }
		public void SetTexture(string nombre, Texture t) { texturas[nombre] = t; }
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		/// <summary>
		/// Every normal is set to straight up, whatever the triangles are. Unity computes the
		/// normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.up; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// This returns the first camera among the active objects and checks no tag. Unity picks an
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)FindObjectOfType(typeof(Camera)); } }
		public bool orthographic;
		public float orthographicSize = 5;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size and orientation are fixed values. In Unity they come from the device.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public string tooltip;
		public GUIContent() { }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
	}

	public class GUISkin : Object { }

	public static class GUILayout
	{
		/// <summary>The text of the `gui` command: that button returns true once.</summary>
		internal static string pulsado;

		public static bool Button(string texto)
		{
			if (pulsado != texto) return false;
			pulsado = null;
			return true;
		}
	}
}
