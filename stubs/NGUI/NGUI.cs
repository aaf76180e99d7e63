// Stand-in for the UI toolkit (NGUI 2.x API): widgets, grid, panels, scroll bar, stretch, spring,
// button messages and activations, tools and localization, with the members the project calls.
// Nothing is drawn: the player's `show` command prints labels and textures.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public Vector2 localSize { get { return new Vector2(width, height); } }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// <summary>Reposition lays the active children out in cells, maxPerLine a row (0: one row).</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform hijo in transform)
		{
			if (!hijo.gameObject.activeSelf) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			hijo.localPosition = new Vector3(cellWidth * x, -cellHeight * y, hijo.localPosition.z);
			i++;
		}
	}
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

/// <summary>OnDrag moves its panel by the drag.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public bool repositionClipping;

	void OnDrag(Vector2 delta)
	{
		transform.localPosition = transform.localPosition + new Vector3(delta.x, delta.y, 0);
	}
}

public class UIScrollBar : MonoBehaviour
{
	float mValor;
	public float barSize = 1f;
	public float value { get { return mValor; } set { mValor = Mathf.Clamp01(value); } }
}

public class UIStretch : MonoBehaviour
{
	public Vector2 initialSize = new Vector2(1f, 1f);
}

/// <summary>Moves its transform toward target each frame, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 resto = target - transform.localPosition;
		float paso = Math.Min(1f, strength * Time.deltaTime);
		if (resto.magnitude < 1f)
		{
			transform.localPosition = target;
			enabled = false;
		}
		else transform.localPosition = transform.localPosition + resto * paso;
	}
}

/// <summary>Sends functionName to target (or to itself) with this object as argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject);
	}
}

/// <summary>OnClick sets target active (state true) or inactive.</summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
	}
}

public static class NGUITools
{
	public static void AddWidgetCollider(GameObject go)
	{
		if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
	}

	/// <summary>Both bounds included.</summary>
	public static int RandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}
}

/// <summary>currentLanguage loads Localization/&lt;Language&gt;.txt, "key = value" lines.</summary>
public class Localization
{
	static Localization mInstancia;
	string mIdioma;
	Dictionary<string, string> textos = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstancia == null) mInstancia = new Localization();
			return mInstancia;
		}
	}

	public string currentLanguage
	{
		get { return mIdioma; }
		set
		{
			mIdioma = value;
			textos.Clear();
			string fichero = Path.Combine(AppContext.BaseDirectory, "Localization", value + ".txt");
			if (!File.Exists(fichero)) return;
			foreach (string linea in File.ReadAllLines(fichero))
			{
				int igual = linea.IndexOf('=');
				if (igual > 0) textos[linea.Substring(0, igual).Trim()] = linea.Substring(igual + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	public static string Localize(string clave)
	{
		string texto;
		return instance.textos.TryGetValue(clave, out texto) ? texto : clave;
	}
}
