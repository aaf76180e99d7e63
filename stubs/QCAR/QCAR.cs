// Stand-in for the AR camera SDK (QCAR API): the behaviour that drives tracker and video background
// handlers, the camera device (its frame comes from the player's `camera` command), the camera
// image, the renderer's video background and the runtime utilities. No tracking is done.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class QCARBehaviour : MonoBehaviour
{
	List<ITrackerEventHandler> trackers = new List<ITrackerEventHandler>();
	Dictionary<IVideoBackgroundEventHandler, string> fondos = new Dictionary<IVideoBackgroundEventHandler, string>();
	bool inicializado;

	public bool VideoBackGroundMirrored { get { return false; } }

	void Start()
	{
		inicializado = true;
		CameraDevice.Instance.Start();
		foreach (ITrackerEventHandler t in trackers.ToArray()) t.OnInitialized();
	}

	public void RegisterTrackerEventHandler(ITrackerEventHandler h)
	{
		trackers.Add(h);
		if (inicializado) h.OnInitialized();
	}

	public void RegisterVideoBgEventHandler(IVideoBackgroundEventHandler h) { fondos[h] = string.Empty; }
	public void UnregisterVideoBgEventHandler(IVideoBackgroundEventHandler h) { fondos.Remove(h); }

	/// <summary>Tells the handlers of each frame, and each video handler of a camera start, a new
	/// frame size or screen size it has not seen yet.</summary>
	void Update()
	{
		foreach (ITrackerEventHandler t in trackers.ToArray()) t.OnTrackablesUpdated();
		CameraDevice cam = CameraDevice.Instance;
		string config = cam.activa + " " + cam.versionInicio + " " + Screen.width + "x" + Screen.height + " " + Screen.orientation;
		foreach (IVideoBackgroundEventHandler h in new List<IVideoBackgroundEventHandler>(fondos.Keys))
			if (cam.activa && fondos[h] != config)
			{
				fondos[h] = config;
				h.OnVideoBackgroundConfigChanged();
			}
		QCARRenderer.Instance.Dibujar();
	}
}

public class CameraDevice
{
	public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

	static CameraDevice mInstancia = new CameraDevice();
	internal static void Reiniciar() { mInstancia = new CameraDevice(); QCARRenderer.Instance.SetVideoBackgroundTexture(null); }
	public static CameraDevice Instance { get { return mInstancia; } }

	internal bool activa;
	internal int versionInicio;
	internal Image.PIXEL_FORMAT formato = Image.PIXEL_FORMAT.UNKNOWN_FORMAT;
	internal FocusMode foco = FocusMode.FOCUS_MODE_NORMAL;
	Texture2D frame;

	public bool Start()
	{
		if (!activa) versionInicio++;
		activa = true;
		Debug.Log("CameraDevice started");
		return true;
	}

	public bool Stop()
	{
		activa = false;
		Debug.Log("CameraDevice stopped");
		return true;
	}

	public bool SetFrameFormat(Image.PIXEL_FORMAT f, bool activar)
	{
		formato = f;
		return true;
	}

	public bool SetFocusMode(FocusMode modo)
	{
		foco = modo;
		return true;
	}

	/// <summary>The `camera` command: the frame the camera sees from now on.</summary>
	public void PonerImagen(byte[] datos)
	{
		Texture2D t = new Texture2D(2, 2);
		if (t.LoadImage(datos)) frame = t;
		versionInicio++;
	}

	/// <summary>The current frame; a plain grey 640x480 one before any `camera` command.</summary>
	internal Texture2D Frame()
	{
		if (frame == null)
		{
			frame = new Texture2D(640, 480);
			Color[] p = frame.GetPixels();
			for (int i = 0; i < p.Length; i++) p[i] = new Color(0.5f, 0.5f, 0.5f, 1);
			frame.SetPixels(p);
		}
		return frame;
	}

	public Image GetCameraImage(Image.PIXEL_FORMAT f)
	{
		if (!activa || f != formato) return null;
		Texture2D t = Frame();
		Image img = new Image();
		img.Width = img.BufferWidth = t.width;
		img.Height = img.BufferHeight = t.height;
		img.Stride = t.width * 3;
		return img;
	}
}

public class Image
{
	public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB565, RGB888, GRAYSCALE, RGBA8888 }
	public int Width, Height, BufferWidth, BufferHeight, Stride;
}

public class QCARRenderer
{
	public struct Vec2I
	{
		public int x, y;
		public Vec2I(int x, int y) { this.x = x; this.y = y; }
	}

	public struct VideoTextureInfo
	{
		public Vec2I textureSize;
		public Vec2I imageSize;
	}

	static QCARRenderer mInstancia = new QCARRenderer();
	public static QCARRenderer Instance { get { return mInstancia; } }

	public bool DrawVideoBackground = true;
	Texture2D textura;

	public bool IsVideoBackgroundInfoAvailable() { return CameraDevice.Instance.activa; }

	/// <summary>Image size = frame size; texture size = the next powers of two.</summary>
	public VideoTextureInfo GetVideoTextureInfo()
	{
		Texture2D f = CameraDevice.Instance.Frame();
		VideoTextureInfo info = new VideoTextureInfo();
		info.imageSize = new Vec2I(f.width, f.height);
		info.textureSize = new Vec2I(Mathf.NextPowerOfTwo(f.width), Mathf.NextPowerOfTwo(f.height));
		return info;
	}

	/// <summary>That texture gets each camera frame.</summary>
	public bool SetVideoBackgroundTexture(Texture2D t)
	{
		textura = t;
		return true;
	}

	internal void Dibujar()
	{
		if (textura == null || textura.destruido || !CameraDevice.Instance.activa) return;
		VideoTextureInfo info = GetVideoTextureInfo();
		Texture2D f = CameraDevice.Instance.Frame();
		if (textura.width != info.textureSize.x || textura.height != info.textureSize.y) textura.Redimensionar(info.textureSize.x, info.textureSize.y);
		for (int y = 0; y < f.height; y++)
			Array.Copy(f.pixeles, y * f.width, textura.pixeles, y * textura.width, f.width);
	}
}

public static class QCARRuntimeUtilities
{
	public static ScreenOrientation ScreenOrientation { get { return Screen.orientation; } }
	public static bool IsPortraitOrientation
	{
		get { return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown; }
	}
}
