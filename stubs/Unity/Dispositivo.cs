// Stand-in for the game engine's device and application services (Unity 4 API): input (keys,
// touches and GPS from the player's typed commands), time, application, movie player, resources,
// log and ping. Opening a URL or playing a movie prints what would be opened or played.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode { None, Escape, Home }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
	public enum SystemLanguage { English, Spanish, Portuguese, Unknown }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
	}

	public class LocationService
	{
		bool activado;
		LocationServiceStatus estado = LocationServiceStatus.Stopped;
		LocationInfo datos;

		public bool isEnabledByUser { get { return activado; } }
		public LocationServiceStatus status { get { return estado; } }
		public LocationInfo lastData { get { return datos; } }

		public void Start()
		{
			if (activado) estado = LocationServiceStatus.Running;
		}

		/// <summary>The `gps` command: the user turns location on at a place, or off.</summary>
		internal void Poner(bool encendido, float lat, float lon)
		{
			activado = encendido;
			if (!encendido) estado = LocationServiceStatus.Stopped;
			datos.latitude = lat;
			datos.longitude = lon;
		}
	}

	public static class Input
	{
		internal static List<KeyCode> teclas = new List<KeyCode>();
		internal static Touch[] toques = new Touch[0];
		public static LocationService location = new LocationService();

		public static bool GetKeyDown(KeyCode tecla) { return teclas.Contains(tecla); }
		public static int touchCount { get { return toques.Length; } }
		public static Touch[] touches { get { return toques; } }

		internal static void FinDeFrame()
		{
			teclas.Clear();
			toques = new Touch[0];
		}
	}

	public static class Time
	{
		static DateTime inicio = DateTime.Now, ultimo = inicio;
		public static float deltaTime;
		public static float time;

		internal static void Avanzar()
		{
			DateTime ahora = DateTime.Now;
			deltaTime = (float)(ahora - ultimo).TotalSeconds;
			time = (float)(ahora - inicio).TotalSeconds;
			ultimo = ahora;
		}
	}

	public static class Application
	{
		/// <summary>From the LANG setting: es Spanish, pt Portuguese, en English, other Unknown.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
				if (lang.StartsWith("es")) return SystemLanguage.Spanish;
				if (lang.StartsWith("pt")) return SystemLanguage.Portuguese;
				if (lang.StartsWith("en")) return SystemLanguage.English;
				return SystemLanguage.Unknown;
			}
		}

		/// <summary>The folder named by the APP_DATOS setting, else one in the temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string carpeta = Environment.GetEnvironmentVariable("APP_DATOS");
				if (string.IsNullOrEmpty(carpeta)) carpeta = Path.Combine(Path.GetTempPath(), "aplicacion-datos");
				Directory.CreateDirectory(carpeta);
				return carpeta;
			}
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Reproductor.terminado = true;
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string ruta, Color fondo, FullScreenMovieControlMode control, FullScreenMovieScalingMode escala)
		{
			Console.WriteLine("PlayFullScreenMovie: " + ruta + " (" + control + ", " + escala + ")");
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> plantillas = new Dictionary<string, Object>();

		/// <summary>Keeps a template out of the scene under the name Load asks for.</summary>
		public static void Registrar(string nombre, GameObject plantilla)
		{
			Quitar(plantilla);
			plantillas[nombre] = plantilla;
		}

		static void Quitar(GameObject go)
		{
			GameObject.escena.Remove(go);
			foreach (Transform h in go.transform.hijos) Quitar(h.gameObject);
		}

		public static Object Load(string nombre)
		{
			Object o;
			plantillas.TryGetValue(nombre, out o);
			return o;
		}

		public static void UnloadUnusedAssets() { }
	}

	public static class Debug
	{
		public static void Log(object mensaje) { Console.WriteLine(mensaje); }
		public static void LogWarning(object mensaje) { Console.WriteLine("Warning: " + mensaje); }
		public static void LogError(object mensaje) { Console.WriteLine("Error: " + mensaje); }
	}

	/// <summary>Declared only: nothing in the project starts a ping.</summary>
	public class Ping
	{
		public Ping(string direccion) { }
		public bool isDone { get { return true; } }
		public int time { get { return -1; } }
	}
}
