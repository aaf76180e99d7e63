// Stand-in for the game engine's object model (Unity 4 API): objects, game objects, components,
// behaviours, transforms and coroutines. The engine itself can't be had here; this runs the
// project's scripts for real under the player in Reproductor.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menu) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		string mNombre = string.Empty;
		internal bool destruido;

		public virtual string name { get { return mNombre; } set { mNombre = value; } }

		public static implicit operator bool(Object o) { return !EsNulo(o); }

		static bool EsNulo(Object o) { return (object)o == null || o.destruido; }

		public static bool operator ==(Object a, Object b)
		{
			if (EsNulo(a) || EsNulo(b)) return EsNulo(a) && EsNulo(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>Destroyed at the end of the current frame, as in the engine.</summary>
		public static void Destroy(Object o)
		{
			if (!EsNulo(o)) Reproductor.destruir.Add(o);
		}

		internal virtual void DestruirAhora() { destruido = true; }

		public static Object FindObjectOfType(Type tipo)
		{
			foreach (GameObject go in GameObject.Activos())
			{
				Component c = go.GetComponent(tipo);
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>Deep copy of a game object tree; references inside the tree point at the copies.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// Only game objects can be cloned here. Unity can also instantiate components and
			// assets.
			if (go == null) throw new NotSupportedException("Instantiate of " + original);
			Dictionary<Object, Object> mapa = new Dictionary<Object, Object>();
			GameObject copia = go.CopiarArbol(mapa);
			copia.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> par in mapa)
				if (par.Key is Component && !(par.Key is Transform))
					CopiarCampos((Component)par.Key, (Component)par.Value, mapa);
			return copia;
		}

		static void CopiarCampos(Component desde, Component hacia, Dictionary<Object, Object> mapa)
		{
			for (Type t = desde.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only public or [SerializeField] fields are copied, as in Unity. A
					// serializable class instance held in a field is copied by reference, though,
					// so the clone shares it with the original. Unity gives the clone its own
					// copy.
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(hacia, Mapear(f.GetValue(desde), mapa));
				}
		}

		static object Mapear(object valor, Dictionary<Object, Object> mapa)
		{
			Object o = valor as Object;
			if (o != null && mapa.ContainsKey(o)) return mapa[o];
			Array arr = valor as Array;
			if (arr != null)
			{
				Array nuevo = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) nuevo.SetValue(Mapear(arr.GetValue(i), mapa), i);
				return nuevo;
			}
			IList lista = valor as IList;
			if (lista != null && valor.GetType().IsGenericType)
			{
				IList nueva = (IList)Activator.CreateInstance(valor.GetType());
				foreach (object e in lista) nueva.Add(Mapear(e, mapa));
				return nueva;
			}
			return valor;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> escena = new List<GameObject>();
		internal List<Component> componentes = new List<Component>();
		internal bool activo = true;
		Transform mTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string nombre, params Type[] tipos)
		{
			name = nombre;
			mTransform = new Transform();
			mTransform.gameObject = this;
			componentes.Add(mTransform);
			escena.Add(this);
			foreach (Type t in tipos) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public bool activeSelf { get { return activo; } }
		public bool activeInHierarchy { get { return activo && !destruido && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>
		/// This only sets the flag. Unity also calls OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool valor) { activo = valor; }

		/// <summary>The active objects, depth first in the order of the scene tree.</summary>
		internal static List<GameObject> Activos()
		{
			List<GameObject> lista = new List<GameObject>();
			foreach (GameObject go in escena.ToArray())
				if (go.mTransform.parent == null) go.AnyadirActivos(lista);
			return lista;
		}

		void AnyadirActivos(List<GameObject> lista)
		{
			if (!activo) return;
			lista.Add(this);
			foreach (Transform h in mTransform.hijos.ToArray()) h.gameObject.AnyadirActivos(lista);
		}

		public static GameObject Find(string nombre)
		{
			foreach (GameObject go in Activos())
				if (go.name == nombre) return go;
			return null;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type tipo)
		{
			foreach (Component c in componentes)
				if (tipo.IsInstanceOfType(c)) return c;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Like the engine's serializer, leaves no public array, list or serializable class null.</summary>
		public Component AddComponent(Type tipo)
		{
			// Awake and OnEnable run only at the start of the next frame, in Reproductor.Frame.
			// Unity calls them inside AddComponent before it returns.
			Component c = (Component)Activator.CreateInstance(tipo, true);
			c.gameObject = this;
			foreach (FieldInfo f in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
			}
			componentes.Add(c);
			return c;
		}

		public void SendMessage(string metodo) { Enviar(metodo, null, false); }
		public void SendMessage(string metodo, object valor) { Enviar(metodo, valor, true); }

		/// <summary>Calls the method of that name on each component, private ones too.</summary>
		void Enviar(string metodo, object valor, bool conValor)
		{
			foreach (Component c in componentes.ToArray())
			{
				MethodInfo m = Reproductor.Metodo(c.GetType(), metodo, 1);
				if (m != null && conValor) { m.Invoke(c, new object[] { valor }); continue; }
				m = Reproductor.Metodo(c.GetType(), metodo, 0);
				if (m != null) m.Invoke(c, null);
			}
		}

		internal GameObject CopiarArbol(Dictionary<Object, Object> mapa)
		{
			GameObject copia = new GameObject(name);
			copia.activo = activo;
			mapa[this] = copia;
			mapa[mTransform] = copia.mTransform;
			copia.mTransform.localPosition = mTransform.localPosition;
			copia.mTransform.localScale = mTransform.localScale;
			copia.mTransform.localRotation = mTransform.localRotation;
			foreach (Component c in componentes)
			{
				if (c is Transform) continue;
				Component nueva = (Component)Activator.CreateInstance(c.GetType(), true);
				nueva.gameObject = copia;
				copia.componentes.Add(nueva);
				mapa[c] = nueva;
			}
			foreach (Transform hijo in mTransform.hijos)
				hijo.gameObject.CopiarArbol(mapa).transform.parent = copia.mTransform;
			return copia;
		}

		internal override void DestruirAhora()
		{
			foreach (Transform hijo in mTransform.hijos.ToArray()) hijo.gameObject.DestruirAhora();
			// Components are only marked destroyed. OnDisable and OnDestroy are never called,
			// unlike in Unity.
			foreach (Component c in componentes) c.destruido = true;
			destruido = true;
			mTransform.parent = null;
			escena.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool iniciado;

		public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }
		public Transform transform { get { return mGameObject.transform; } }
		public Renderer renderer { get { return mGameObject.renderer; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public T GetComponent<T>() where T : class { return mGameObject.GetComponent<T>(); }
		public void SendMessage(string metodo) { mGameObject.SendMessage(metodo); }
		public void SendMessage(string metodo, object valor) { mGameObject.SendMessage(metodo, valor); }

		internal override void DestruirAhora()
		{
			destruido = true;
			if (mGameObject != null) mGameObject.componentes.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so changing it calls neither OnEnable nor OnDisable, as Unity's
		/// property would.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object mensaje) { Debug.Log(mensaje); }

		public Coroutine StartCoroutine(IEnumerator rutina) { return Reproductor.Iniciar(this, rutina, null); }

		public Coroutine StartCoroutine(string metodo)
		{
			MethodInfo m = Reproductor.Metodo(GetType(), metodo, 0);
			return Reproductor.Iniciar(this, (IEnumerator)m.Invoke(this, null), metodo);
		}

		public void StopCoroutine(string metodo) { Reproductor.Parar(this, metodo); }
	}

	public class Collider : Component { }
	public class BoxCollider : Collider { }

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> hijos = new List<Transform>();
		Transform mPadre;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return mPadre; }
			set
			{
				// The local position, rotation and scale stay as they are, so the world position
				// moves with the new parent. Unity's parent setter keeps the world position and
				// changes the local values.
				if (mPadre != null) mPadre.hijos.Remove(this);
				mPadre = value;
				if (value != null) value.hijos.Add(this);
			}
		}

		public int childCount { get { return hijos.Count; } }
		public int GetChildCount() { return hijos.Count; }
		public Transform GetChild(int i) { return hijos[i]; }

		/// <summary>
		/// Only the names of direct children are compared. Unity also accepts a path such as "a/b"
		/// to search deeper.
		/// </summary>
		public Transform Find(string nombre)
		{
			foreach (Transform h in hijos)
				if (h.gameObject.name == nombre) return h;
			return null;
		}

		public Transform FindChild(string nombre) { return Find(nombre); }

		public IEnumerator GetEnumerator() { return hijos.ToArray().GetEnumerator(); }
	}

	public class Coroutine
	{
		internal MonoBehaviour duenyo;
		internal string nombre;
		internal Stack<IEnumerator> pila = new Stack<IEnumerator>();
		internal object espera;
		internal bool terminada;
		internal int frame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float segundos, hasta;
		public WaitForSeconds(float segundos) { this.segundos = segundos; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
