// Stand-in for the game engine's player: runs frames (Awake/OnEnable/Start, Update, coroutines,
// OnGUI, end-of-frame destroys), reads the typed commands that stand for the user's taps, keys,
// GPS and camera, and draws the scene as text (`show`), as no renderer can be had here.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Reproductor
	{
		internal static List<Object> destruir = new List<Object>();
		static List<Coroutine> rutinas = new List<Coroutine>();
		static Dictionary<string, MethodInfo> metodos = new Dictionary<string, MethodInfo>();
		public static int frame;
		public static bool terminado;
		public static List<string> errores = new List<string>();

		internal static MethodInfo Metodo(Type tipo, string nombre, int parametros)
		{
			string clave = tipo.FullName + "." + nombre + "/" + parametros;
			MethodInfo encontrado;
			if (metodos.TryGetValue(clave, out encontrado)) return encontrado;
			for (Type t = tipo; t != null && encontrado == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == nombre && m.GetParameters().Length == parametros) { encontrado = m; break; }
			metodos[clave] = encontrado;
			return encontrado;
		}

		static void Llamar(Component c, string nombre)
		{
			MethodInfo m = Metodo(c.GetType(), nombre, 0);
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, null);
				// A coroutine is started for any message that returns IEnumerator, Update
				// included. Unity does this only for some messages, such as Start.
				if (r is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Error(c.GetType().Name + "." + nombre, e.InnerException); }
		}

		static void Error(string donde, Exception e)
		{
			string texto = donde + ": " + e.GetType().Name + ": " + e.Message;
			errores.Add(texto + "\n" + e.StackTrace);
			Console.WriteLine("Error " + texto);
		}

		static List<MonoBehaviour> Comportamientos()
		{
			List<MonoBehaviour> lista = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.Activos())
				foreach (Component c in go.componentes.ToArray())
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destruido) lista.Add((MonoBehaviour)c);
			return lista;
		}

		/// <summary>Loading a scene: nothing of the previous one stays.</summary>
		public static void Reiniciar()
		{
			GameObject.escena.Clear();
			rutinas.Clear();
			destruir.Clear();
			errores.Clear();
			terminado = false;
			Input.FinDeFrame();
			Input.location = new LocationService();
			GUILayout.pulsado = null;
			CameraDevice.Reiniciar();
		}

		/// <summary>One frame of the player.</summary>
		public static void Frame()
		{
			frame++;
			Time.Avanzar();
			List<MonoBehaviour> nuevos = Comportamientos().FindAll(delegate (MonoBehaviour m) { return !m.iniciado; });
			foreach (MonoBehaviour m in nuevos) m.iniciado = true;
			// A behaviour first seen this frame gets Awake, OnEnable and Start one after another,
			// before this frame's Update. Unity calls Awake and OnEnable as soon as the object is
			// created, and Start later.
			foreach (string fase in new string[] { "Awake", "OnEnable", "Start" })
				foreach (MonoBehaviour m in nuevos)
					if (!m.destruido) Llamar(m, fase);
			foreach (MonoBehaviour m in Comportamientos())
				if (m.iniciado && !m.destruido) Llamar(m, "Update");
			Pasar(false);
			// OnGUI runs once per frame here. Unity may call it several times a frame, once for
			// each GUI event such as layout and repaint.
			foreach (MonoBehaviour m in Comportamientos()) Llamar(m, "OnGUI");
			Pasar(true);
			foreach (Object o in destruir.ToArray()) o.DestruirAhora();
			destruir.Clear();
			Input.FinDeFrame();
		}

		internal static Coroutine Iniciar(MonoBehaviour duenyo, IEnumerator rutina, string nombre)
		{
			Coroutine c = new Coroutine();
			c.duenyo = duenyo;
			c.nombre = nombre;
			c.pila.Push(rutina);
			rutinas.Add(c);
			Seguir(c);
			return c;
		}

		internal static void Parar(MonoBehaviour duenyo, string nombre)
		{
			foreach (Coroutine c in rutinas)
				if (c.duenyo == duenyo && c.nombre == nombre) c.terminada = true;
		}

		/// <summary>Runs a coroutine up to its next yield.</summary>
		static void Seguir(Coroutine c)
		{
			try
			{
				while (!c.terminada)
				{
					if (c.pila.Count == 0) { c.terminada = true; break; }
					IEnumerator e = c.pila.Peek();
					if (!e.MoveNext()) { c.pila.Pop(); continue; }
					if (e.Current is IEnumerator) { c.pila.Push((IEnumerator)e.Current); continue; }
					WaitForSeconds ws = e.Current as WaitForSeconds;
					if (ws != null) ws.hasta = Time.time + ws.segundos;
					c.espera = e.Current;
					c.frame = frame;
					break;
				}
			}
			catch (Exception e) { c.terminada = true; Error("Coroutine of " + c.duenyo.GetType().Name, e); }
			if (c.terminada) rutinas.Remove(c);
		}

		static void Pasar(bool finDeFrame)
		{
			foreach (Coroutine c in rutinas.ToArray())
			{
				// A coroutine stops only when it is stopped, finishes or its behaviour is
				// destroyed. In Unity, deactivating the game object also stops its coroutines, but
				// here they keep running.
				if (c.terminada || c.duenyo.destruido) { rutinas.Remove(c); continue; }
				object y = c.espera;
				bool lista;
				if (y is WaitForEndOfFrame) lista = finDeFrame;
				else if (finDeFrame) lista = false;
				else if (y is WaitForSeconds) lista = Time.time >= ((WaitForSeconds)y).hasta;
				else if (y is WWW) lista = ((WWW)y).isDone;
				else if (y is Coroutine) lista = ((Coroutine)y).terminada;
				else lista = c.frame < frame;
				if (lista) Seguir(c);
			}
		}

		/// <summary>Runs frames for the given real time.</summary>
		public static void Esperar(float segundos)
		{
			DateTime fin = DateTime.Now.AddSeconds(segundos);
			while (DateTime.Now < fin && !terminado)
			{
				Frame();
				Thread.Sleep(10);
			}
		}

		/// <summary>Reads typed commands, one a line, between frames, until quit or the input ends.</summary>
		public static void Ejecutar(TextReader entrada)
		{
			BlockingCollection<string> cola = new BlockingCollection<string>();
			Thread lector = new Thread(delegate ()
			{
				string linea;
				while ((linea = entrada.ReadLine()) != null) cola.Add(linea);
				cola.CompleteAdding();
			});
			lector.IsBackground = true;
			lector.Start();
			// What is typed before the app starts (a gps line, say) takes effect before its first frame.
			SpinWait.SpinUntil(delegate () { return cola.Count > 0 || cola.IsCompleted; });
			while (!terminado)
			{
				string linea;
				if (cola.TryTake(out linea))
				{
					try { Comando(linea); }
					catch (Exception e) { Console.WriteLine("(command not understood: " + linea + ": " + e.Message + ")"); }
				}
				else if (cola.IsCompleted) break;
				Frame();
				Thread.Sleep(10);
			}
		}

		static GameObject Buscar(string nombre, int n, bool conCollider)
		{
			foreach (GameObject go in GameObject.Activos())
				if (go.name == nombre && (!conCollider || go.GetComponent<Collider>() != null) && --n == 0) return go;
			Console.WriteLine("(no active object " + nombre + (conCollider ? " with a collider" : "") + ")");
			return null;
		}

		static float Num(string texto) { return float.Parse(texto, CultureInfo.InvariantCulture); }

		/// <summary>One typed command.</summary>
		public static void Comando(string linea)
		{
			string[] p = linea.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) return;
			string resto = linea.Trim().Substring(p[0].Length).Trim();
			// A name may hold spaces: the numbers at the end are the command's own.
			int n = 1;
			string nombre = resto;
			if (p.Length > 2 && int.TryParse(p[p.Length - 1], out n)) nombre = string.Join(" ", p, 1, p.Length - 2);
			else n = 1;
			GameObject go;
			switch (p[0])
			{
				case "click":
					go = Buscar(nombre, n, false);
					if (go != null) go.SendMessage("OnClick");
					break;
				case "drag":
					go = Buscar(string.Join(" ", p, 1, p.Length - 3), 1, false);
					if (go == null) break;
					go.SendMessage("OnPress", true);
					go.SendMessage("OnDrag", new Vector2(Num(p[p.Length - 2]), Num(p[p.Length - 1])));
					go.SendMessage("OnPress", false);
					break;
				case "tap":
					go = Buscar(nombre, n, true);
					if (go != null) go.SendMessage("OnMouseDown");
					break;
				case "key":
					Input.teclas.Add((KeyCode)Enum.Parse(typeof(KeyCode), p[1]));
					break;
				case "touch":
					Touch t = new Touch();
					t.phase = p[1] == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
					if (p.Length > 3) t.deltaPosition = new Vector2(Num(p[2]), Num(p[3]));
					Input.toques = new Touch[] { t };
					break;
				case "gui":
					GUILayout.pulsado = resto;
					break;
				case "gps":
					Input.location.Poner(p[1] != "off", p[1] == "off" ? 0 : Num(p[1]), p.Length > 2 ? Num(p[2]) : 0);
					break;
				case "camera":
					CameraDevice.Instance.PonerImagen(File.ReadAllBytes(resto));
					break;
				case "wait":
					Esperar(Num(p[1]));
					break;
				case "show":
					Console.Write(Mostrar());
					break;
				case "quit":
					terminado = true;
					break;
				default:
					Console.WriteLine("(unknown command: " + p[0] + ")");
					break;
			}
		}

		/// <summary>The text renderer: active objects as an indented tree.</summary>
		public static string Mostrar()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in GameObject.escena.ToArray())
				if (go.transform.parent == null) Dibujar(go, 0, sb);
			return sb.ToString();
		}

		static void Dibujar(GameObject go, int nivel, StringBuilder sb)
		{
			if (!go.activeSelf) return;
			sb.Append(new string(' ', nivel * 2)).Append(go.name);
			foreach (Component c in go.componentes)
			{
				if (c is UIPanel) sb.Append(" at (").Append(go.transform.localPosition.x).Append(", ").Append(go.transform.localPosition.y).Append(')');
				if (c is UILabel) sb.Append(" \"").Append(((UILabel)c).text.Replace("\n", "\\n")).Append('"');
				Texture tex = c is UITexture ? ((UITexture)c).mainTexture : null;
				if (tex) sb.Append(" [texture ").Append(tex.width).Append('x').Append(tex.height).Append(']');
				if (c is Renderer && ((Renderer)c).material != null)
				{
					Material m = ((Renderer)c).material;
					sb.Append(" (shader ").Append(m.shader != null ? m.shader.name : "-");
					if (m.mainTexture) sb.Append(", texture ").Append(m.mainTexture.width).Append('x').Append(m.mainTexture.height);
					sb.Append(')');
				}
			}
			sb.Append('\n');
			foreach (Transform h in go.transform.hijos) Dibujar(h.gameObject, nivel + 1, sb);
		}
	}
}
