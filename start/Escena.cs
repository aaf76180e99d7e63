// The scene, built in code: the engine would load it from a scene file, which is not written here.
// Every object the scripts use, their components, the inspector references between them, and the
// templates that Resources.Load names. Textures are blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no state of its own: each helper returns what it creates, so Construir can store the
/// result in the script fields that need it and chain further children under it.
/// </summary>
public static class Escena
{
	/// <summary>
	/// The listed components are added when the object is created. A null padre leaves the object
	/// at the scene root, as happens for the main camera, ARCamera, the UI root and the other
	/// objects created without a parent.
	/// </summary>
	static GameObject Nuevo(string nombre, GameObject padre, params Type[] tipos)
	{
		GameObject go = new GameObject(nombre, tipos);
		if (padre != null) go.transform.parent = padre.transform;
		return go;
	}

	/// <summary>
	/// Creates an object that carries the single component T and returns that component, fetched
	/// with GetComponent, so callers can set its fields or keep it in a script's field.
	/// </summary>
	static T Con<T>(string nombre, GameObject padre) where T : Component
	{
		return Nuevo(nombre, padre, typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// Callers pass string.Empty for labels that the scripts fill in later, and a fixed sentence
	/// for text that never changes, such as the help pages and the prize messages.
	/// </summary>
	static UILabel Etiqueta(string nombre, GameObject padre, string texto)
	{
		UILabel l = Con<UILabel>(nombre, padre);
		l.text = texto;
		return l;
	}

	/// <summary>
	/// Converts the target component to its GameObject. The message therefore reaches every
	/// component on that object, so the named function may belong to any script there; for example,
	/// splash's methods are found on the camera, next to the other seven scripts.
	/// </summary>
	static GameObject Boton(string nombre, GameObject padre, Component destino, string funcion)
	{
		return Boton(nombre, padre, destino.gameObject, funcion, UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Each button gets a sprite and a BoxCollider as well as the UIButtonMessage. The trigger
	/// decides whether functionName fires on click, press or release; the component overload always
	/// uses click.
	/// </summary>
	static GameObject Boton(string nombre, GameObject padre, GameObject destino, string funcion, UIButtonMessage.Trigger cuando)
	{
		GameObject go = Nuevo(nombre, padre, typeof(UISprite), typeof(BoxCollider));
		UIButtonMessage b = go.AddComponent<UIButtonMessage>();
		b.target = destino;
		b.functionName = funcion;
		b.trigger = cuando;
		return go;
	}

	static GameObject Pestanya(string nombre, GameObject padre)
	{
		// The tab's UIButtonMessage is given a null target. Its section switching comes from the
		// UIButtonActivate components that Construir adds to every child of the tab grid.
		GameObject go = Boton(nombre, padre, null, "lanzar", UIButtonMessage.Trigger.OnClick);
		go.AddComponent<cTab>();
		return go;
	}

	/// <summary>
	/// Only the 8x8 size and the name are set. Every texture field the scripts need gets its own
	/// separate instance from here, except texMapa and texMapaOriginal, which share one.
	/// </summary>
	static Texture2D Blanca(string nombre)
	{
		Texture2D t = new Texture2D(8, 8);
		t.name = nombre;
		return t;
	}

	/// <summary>
	/// Each call creates a new material from Shader.Find, so no two renderers built here share a
	/// material.
	/// </summary>
	static Renderer ConRenderer(GameObject go, string shader)
	{
		Renderer r = go.AddComponent<MeshRenderer>();
		r.material = new Material(Shader.Find(shader));
		return r;
	}

	/// <summary>
	/// With estirar, UIStretch is added so the texture follows its container. The header picture
	/// and the map use this; the central image and the prize picture do not.
	/// </summary>
	static UITexture Textura(string nombre, GameObject padre, bool estirar)
	{
		UITexture t = Con<UITexture>(nombre, padre);
		if (estirar) t.gameObject.AddComponent<UIStretch>();
		return t;
	}

	/// <summary>A list item template: background, picture, caption, text and a button to ejecuta.</summary>
	static void PlantillaItem(string nombre)
	{
		// The template root has no parent. It is registered under its own name once all its
		// children exist, so it is complete when Resources.Load asks for that name.
		GameObject go = new GameObject(nombre);
		cItem item = go.AddComponent<cItem>();
		item.fondo = Con<UISprite>("fondo", go).transform;
		// Only the background's width is set, to 200; the sprite's other sizes stay at the widget
		// defaults.
		item.fondo.GetComponent<UISprite>().width = 200;
		Textura("Imagen", go, false);
		Etiqueta("Etiqueta", go, string.Empty);
		Etiqueta("Texto", go, string.Empty);
		// The button's target is the template's own object, so a click runs ejecuta on the cItem
		// of the same item, including on every copy made from the template.
		Boton("Image Button", go, item, "ejecuta");
		Resources.Registrar(nombre, go);
	}

	public static void Construir()
	{
		Reproductor.Reiniciar();

		// Scripts on the main camera, which stays active whatever screen shows.
		GameObject camara = Nuevo("Camera", null, typeof(Camera));
		// All eight scripts share the one GameObject, so a UIButtonMessage aimed at any of them
		// reaches whichever of these scripts defines the function.
		MainAplicacion2 main = camara.AddComponent<MainAplicacion2>();
		Splash2 splash = camara.AddComponent<Splash2>();
		Producto2 producto = camara.AddComponent<Producto2>();
		Webcam2 webcam = camara.AddComponent<Webcam2>();
		TakePicture2 foto = camara.AddComponent<TakePicture2>();
		GoogleMap2 mapa = camara.AddComponent<GoogleMap2>();
		GeoLocation2 geo = camara.AddComponent<GeoLocation2>();
		DownloadandPlay2 video = camara.AddComponent<DownloadandPlay2>();

		// ARCamera's Camera component is what the camera plane's VideoTextureBehaviourSinVideo
		// receives as m_Camera a few lines below.
		GameObject arCamera = Nuevo("ARCamera", null, typeof(Camera), typeof(QCARBehaviour));

		// Camera view and guidance view.
		GameObject search = Nuevo("Search", null);
		// planoDeCamara sits under Search and planoDeGeo under Geo. The MiembroSearch and
		// MiembroGeo fields set below therefore enable or disable the planes through those roots,
		// while Producto2 also holds both planes directly.
		GameObject planoDeCamara = Nuevo("planoDeCamara", search, typeof(MeshFilter));
		ConRenderer(planoDeCamara, "Unlit/Transparent");
		VideoTextureBehaviourSinVideo fondoVideo = planoDeCamara.AddComponent<VideoTextureBehaviourSinVideo>();
		fondoVideo.m_Camera = arCamera.GetComponent<Camera>();
		GameObject miembroGeo = Nuevo("Geo", null);
		GameObject planoDeGeo = Nuevo("planoDeGeo", miembroGeo);
		ConRenderer(planoDeGeo, "Unlit/Texture");
		// Pois becomes GeoLocation2.contenedorPois, the parent under which each point object is
		// placed around the origin.
		GameObject pois = Nuevo("Pois", miembroGeo);

		// Interface.
		GameObject ui = Nuevo("UI Root (2D)", null);
		cInterfaz interfaz = ui.AddComponent<cInterfaz>();

		GameObject miembroSplash = Nuevo("Splash", ui);
		GameObject contenidoSplash = Nuevo("ContenidoSplash", miembroSplash);
		Boton("BtnFoto", contenidoSplash, splash, "modoFoto");
		Boton("BtnCatalogo", contenidoSplash, splash, "abrirCatalogo");
		Boton("BtnAyuda", contenidoSplash, splash, "mostrarAyuda");
		Boton("BtnEjemplo1", contenidoSplash, splash, "mostrarEjemplo1");
		Boton("BtnEjemplo2", contenidoSplash, splash, "mostrarEjemplo2");
		Boton("BtnVideoEjemplo", contenidoSplash, splash, "mostrarVideoEjemplo");
		Boton("BtnVideoEjemplo2", contenidoSplash, splash, "mostrarVideoEjemplo2");
		GameObject panelAyuda = Nuevo("PanelAyuda", miembroSplash);
		// The pages panel gets UIPanel, UIDraggablePanel and a BoxCollider so it can receive
		// presses. Its SpringPanel starts disabled.
		GameObject paginas = Nuevo("Paginas", panelAyuda, typeof(UIPanel), typeof(UIDraggablePanel), typeof(BoxCollider));
		cPanelDragable dragable = paginas.AddComponent<cPanelDragable>();
		paginas.AddComponent<SpringPanel>().enabled = false;
		// Pressing sends inicio and releasing sends focus to the panel's own object, which carries
		// cPanelDragable. Its umbral is set to 50 just below.
		UIButtonMessage alPulsar = paginas.AddComponent<UIButtonMessage>();
		alPulsar.target = paginas;
		alPulsar.functionName = "inicio";
		alPulsar.trigger = UIButtonMessage.Trigger.OnPress;
		UIButtonMessage alSoltar = paginas.AddComponent<UIButtonMessage>();
		alSoltar.target = paginas;
		alSoltar.functionName = "focus";
		alSoltar.trigger = UIButtonMessage.Trigger.OnRelease;
		dragable.umbral = 50f;
		dragable.p1 = Nuevo("p1", panelAyuda);
		dragable.p2 = Nuevo("p2", panelAyuda);
		dragable.p3 = Nuevo("p3", panelAyuda);
		// p1 sits 800 below and p3 800 above, while p2 stays at the local origin, so the three
		// pages are spaced 800 units apart on y.
		dragable.p1.transform.localPosition = new Vector3(0, -800, 0);
		dragable.p3.transform.localPosition = new Vector3(0, 800, 0);
		// The help pages; the last one offers the two demo products too, which then return here.
		Etiqueta("TextoAyuda1", paginas, "1/3 Take a photo of a product or a catalogue page");
		Etiqueta("TextoAyuda2", paginas, "2/3 See its pictures, videos, offers and map");
		Etiqueta("TextoAyuda3", paginas, "3/3 Try it with an example product");
		Boton("BtnEjemplo1", paginas, splash, "mostrarEjemplo1");
		Boton("BtnEjemplo2", paginas, splash, "mostrarEjemplo2");
		Boton("BtnCerrarAyuda", panelAyuda, splash, "ocultarAyuda");
		// Help starts hidden. Its close button and the two example buttons on the last page stay
		// inside it, so they appear only with the panel.
		panelAyuda.SetActive(false);
		GameObject conexion = Nuevo("ContenidoConexion", miembroSplash);
		Etiqueta("LabelConexion", conexion, "No connection");
		GameObject gps = Nuevo("ContenidoGPS", miembroSplash);
		splash.LabelGPS = Etiqueta("LabelGPS", gps, string.Empty);

		GameObject panelFoto = Nuevo("PanelFoto", ui);
		Boton("BtnHacerFoto", panelFoto, foto, "HacerFoto");
		// The back button is kept in a variable because splash receives it later as BtnVolver.
		GameObject btnVolver = Boton("BtnVolver", panelFoto, splash, "modoSplash");
		GameObject visor = Nuevo("Visor", panelFoto, typeof(UISprite));
		webcam.UILabeltextoBarra = Etiqueta("textoBarra", panelFoto, string.Empty);

		GameObject miembroProducto = Nuevo("Producto", ui);
		GameObject cabecera = Nuevo("Cabecera", miembroProducto);
		producto.texDescargadaNGUI = Textura("texDescargada", cabecera, true);
		producto.UILabeletiquetaNombre = Etiqueta("etiquetaNombre", cabecera, string.Empty);
		Boton("BtnAtras", cabecera, interfaz, "atras");
		producto.btnOferta = Boton("btnOferta", cabecera, interfaz, "oferta");
		producto.btnTelefono = Boton("btnTelefono", cabecera, interfaz, "llamar");
		Boton("BtnEncuesta", cabecera, interfaz, "encuesta");
		Boton("BtnPremio", cabecera, interfaz, "premio");
		// The tab names given to Pestanya matter here: further down, pestanyaDeCada is compared
		// with each child's name.
		GameObject tabs = Nuevo("Tabs", miembroProducto, typeof(UIGrid));
		producto.ContenidoGridBotones = tabs;
		Pestanya("video", tabs);
		Pestanya("geo", tabs);
		Pestanya("imagenes", tabs);
		// Only four of the seven tabs are stored in Producto2 fields; video, geo and imagenes are
		// reached only through the grid.
		producto.btnInfo = Pestanya("info", tabs);
		producto.btnExtras = Pestanya("extras", tabs);
		producto.btnPremio = Pestanya("premios", tabs);
		producto.btnEncuesta = Pestanya("encuesta", tabs);
		producto.PanelRegalo = Nuevo("PanelRegalo", miembroProducto);
		Etiqueta("TextoRegalo", producto.PanelRegalo, "You have won a prize!");
		Boton("BtnRegaloEncontrado", producto.PanelRegalo, producto, "HaEncontradoRegalo");
		// Both prize panels start hidden, each holding a message and a button that calls back into
		// Producto2.
		producto.PanelRegalo.SetActive(false);
		producto.PanelRegaloSigueIntentando = Nuevo("PanelRegaloSigueIntentando", miembroProducto);
		Etiqueta("TextoSigueIntentando", producto.PanelRegaloSigueIntentando, "This product has prizes: keep trying!");
		Boton("BtnSigueIntentando", producto.PanelRegaloSigueIntentando, producto, "NoHaEncontradoRegalo");
		producto.PanelRegaloSigueIntentando.SetActive(false);

		// Content panel: one section a tab.
		GameObject panelContenido = Nuevo("PanelContenido", ui);
		// Fondo measures 800 by 600. It also serves as interfaz.panel and as the size reference
		// for the central image's cStrech.
		UISprite fondo = Con<UISprite>("Fondo", panelContenido);
		fondo.width = 800;
		fondo.height = 600;
		GameObject clip = Nuevo("Clip", panelContenido, typeof(UIPanel), typeof(UIDraggablePanel));
		producto.Panel = clip;
		producto.ContenidoInfo = Nuevo("ContenidoInfo", clip);
		producto.DescripcionInfo = Etiqueta("DescripcionInfo", producto.ContenidoInfo, string.Empty);
		GameObject imagenCentral = Nuevo("ContenidoImagenCentral", clip);
		producto.SpriteImagenCentral = Con<UISprite>("SpriteImagenCentral", imagenCentral);
		producto.texImagenCentralNGUI = Textura("texImagenCentral", imagenCentral, false);
		producto.texImagenCentralNGUI.gameObject.AddComponent<cStrech>().refenciaEspacio = fondo;
		producto.UILabelImagenCentral = Etiqueta("UILabelImagenCentral", imagenCentral, string.Empty);
		producto.ContenidoImagen = Nuevo("ContenidoImagen", clip, typeof(UIGrid));
		producto.ContenidoVideo = Nuevo("ContenidoVideo", clip, typeof(UIGrid));
		producto.ContenidoExtras = Nuevo("ContenidoExtras", clip, typeof(UIGrid));
		GameObject contenidoMapa = Nuevo("ContenidoMapa", clip);
		producto.ContenidoMapaCentral = Nuevo("ContenidoMapaCentral", contenidoMapa);
		producto.texImagenMapaNGUI = Textura("texImagenMapa", producto.ContenidoMapaCentral, true);
		producto.ContenidoMarkers = Nuevo("ContenidoMarkers", contenidoMapa, typeof(UIGrid));
		producto.ContenedorInfoPoi = Nuevo("ContenedorInfoPoi", contenidoMapa);
		producto.etiquetaLugar = Etiqueta("etiquetaLugar", contenidoMapa, string.Empty);
		producto.etiquetaPoi = Etiqueta("etiquetaPoi", producto.ContenedorInfoPoi, string.Empty);
		producto.etiquetaDistancia = Etiqueta("etiquetaDistancia", producto.ContenedorInfoPoi, string.Empty);
		Boton("BtnZoomIn", contenidoMapa, producto, "mapaZoomIn");
		Boton("BtnZoomOut", contenidoMapa, producto, "mapaZoomOut");
		Boton("BtnDondeEstoy", contenidoMapa, producto, "dondeEstoy");
		Boton("BtnTipoMapa", contenidoMapa, producto, "CambiarTipoMapa");
		Boton("BtnGuiame", contenidoMapa, producto, "guiame");
		producto.ContenidoPremio = Nuevo("ContenidoPremio", clip, typeof(UIGrid));
		producto.ContenidoPremioCentral = Nuevo("ContenidoPremioCentral", clip);
		producto.texPremioCentralNGUI = Textura("texPremioCentral", producto.ContenidoPremioCentral, false);
		producto.UILabelPremioCentral = Etiqueta("UILabelPremioCentral", producto.ContenidoPremioCentral, string.Empty);
		producto.PanelCanjearCupon = Nuevo("PanelCanjearCupon", producto.ContenidoPremioCentral);
		Boton("BtnCanjear", producto.PanelCanjearCupon, producto, "preguntacanjearRegalo");
		producto.PanelCanjearPregunta = Nuevo("PanelCanjearPregunta", producto.ContenidoPremioCentral);
		Etiqueta("TextoCanjear", producto.PanelCanjearPregunta, "Redeem this prize?");
		Boton("BtnCanjearSi", producto.PanelCanjearPregunta, producto, "quiereCanjearRegalo");
		Boton("BtnCanjearNo", producto.PanelCanjearPregunta, producto, "noQuiereCanjearRegalo");
		producto.ContenidoEncuentas = Nuevo("ContenidoEncuestas", clip);
		producto.ContenidoRespuestasEncuestas = Nuevo("ContenidoRespuestasEncuestas", producto.ContenidoEncuentas);
		producto.PanelBajo = Nuevo("PanelBajo", panelContenido, typeof(UISprite));
		producto.laScrollBar = Con<UIScrollBar>("ScrollBar", panelContenido);
		// As the scene file does, each tab's buttons activate its own sections and deactivate the others.
		GameObject[] secciones = { producto.ContenidoInfo, imagenCentral, producto.ContenidoImagen, producto.ContenidoVideo, producto.ContenidoExtras, contenidoMapa, producto.ContenidoPremio, producto.ContenidoPremioCentral, producto.ContenidoEncuentas };
		string[] pestanyaDeCada = { "info", "imagenes", "imagenes", "video", "extras", "geo", "premios", "premios", "encuesta" };
		// Each of the seven tabs gets nine UIButtonActivate components, 63 in all. For example,
		// the geo tab turns contenidoMapa on and the other eight sections off.
		foreach (Transform pestanya in tabs.transform)
			for (int i = 0; i < secciones.Length; i++)
			{
				UIButtonActivate activar = pestanya.gameObject.AddComponent<UIButtonActivate>();
				activar.target = secciones[i];
				activar.state = pestanyaDeCada[i] == pestanya.name;
			}
		// The spinner hangs from the UI root rather than from the content panel, and it starts
		// hidden.
		producto.Spinner = Nuevo("Spinner", ui, typeof(UISprite));
		producto.Spinner.SetActive(false);

		// Inspector references.
		main.refProducto = producto;
		main.refWebcam = webcam;
		main.refTakePicture = foto;
		main.MiembroSearch = search;
		main.MiembroSplash = miembroSplash;
		main.MiembroProducto = miembroProducto;
		main.MiembroGeo = miembroGeo;
		main.PanelContenido = panelContenido;
		main.PanelFoto = panelFoto;

		splash.refMainAPlicacion = main;
		splash.ContenidoConexion = conexion;
		splash.ContenidoGPS = gps;
		splash.PanelAyuda = panelAyuda;
		splash.ContenidoSplash = contenidoSplash;
		splash.BtnVolver = btnVolver;

		webcam.refMainAPlicacion = main;
		webcam.refProducto = producto;
		webcam.refGoogleMap = mapa;
		webcam.refcInterfaz = interfaz;
		webcam.reticula = Blanca("reticula");
		webcam.linea = Blanca("linea");
		webcam.Visor = visor;

		foto.refWebcam = webcam;
		foto.refMainAPlicacion = main;
		foto.refProducto = producto;
		foto.refGoogleMap = mapa;
		// The camera capture target is 320 by 240 with a 24-bit depth buffer.
		foto.texCam = new RenderTexture(320, 240, 24);

		producto.refMainAPlicacion = main;
		producto.refDownloadandPlay = video;
		producto.refGoogleMap = mapa;
		producto.refWebcam = webcam;
		producto.refGeoLocation = geo;
		producto.refcInterfaz = interfaz;
		// texMapa and texMapaOriginal start as the same texture object.
		producto.texMapaOriginal = producto.texMapa = Blanca("texMapa");
		producto.texNula = Blanca("texNula");
		producto.texVideos = Blanca("texVideos");
		producto.texExtras = Blanca("texExtras");
		producto.texOfertaMin = Blanca("texOfertaMin");
		producto.texGeos = Blanca("texGeos");
		producto.texGeosColor = Blanca("texGeosColor");
		producto.planoDeCamara = planoDeCamara;
		producto.planoDeGeo = planoDeGeo;

		mapa.refMainAPlicacion = main;
		mapa.refProducto = producto;
		geo.refGoogleMap = mapa;
		geo.contenedorPois = pois.transform;

		interfaz.scriptProducto = producto;
		interfaz.scriptMain = main;
		interfaz.scripWebCam = webcam;
		interfaz.panel = fondo.transform;
		interfaz.clip = clip.transform;
		interfaz.numColumnas = 2;

		// The engine's examples that stand in the scene.
		GameObject cambio = Nuevo("Cambio", null);
		ConRenderer(cambio, "Diffuse").material.mainTexture = Blanca("textura");
		change cambiar = cambio.AddComponent<change>();
		cambiar.mat.Add(new Material(Shader.Find("Unlit/Texture")));
		cambiar.mat.Add(new Material(Shader.Find("Transparent/Diffuse")));
		InvDatabase db = Con<InvDatabase>("ItemDatabase", null);
		// Each id16 is the list's count before Add, so with an empty starting list the items get 0
		// to 3 in order. EquipItems' IDs {0, 2} then name Sword and Helmet.
		foreach (string arma in new string[] { "Sword", "Shield", "Helmet", "Boots" })
		{
			InvBaseItem bi = new InvBaseItem();
			bi.id16 = db.items.Count;
			bi.name = arma;
			db.items.Add(bi);
		}
		GameObject equipo = Nuevo("Equipment", null, typeof(InvEquipment));
		equipo.AddComponent<EquipItems>().itemIDs = new int[] { 0, 2 };
		Nuevo("BtnEquipRandom", equipo, typeof(UISprite), typeof(BoxCollider)).AddComponent<EquipRandomItem>().equipment = equipo.GetComponent<InvEquipment>();
		Nuevo("TestJSON", null, typeof(TestJSON));

		// Templates.
		foreach (string nombre in new string[] { "imagenPrefab", "videoPrefab", "extraPrefab", "markerPrefab", "ofertaPrefab", "encuestaPrefab" })
			PlantillaItem(nombre);
		GameObject pregunta = new GameObject("aLabelPreguntaEncuestaPrebab");
		Etiqueta("Etiqueta", pregunta, string.Empty);
		Resources.Registrar(pregunta.name, pregunta);
		GameObject respuestas = new GameObject("ContenidoRespuestasPrefab");
		Nuevo("Caja", respuestas, typeof(UIGrid));
		Resources.Registrar(respuestas.name, respuestas);
		// The point template already has a BoxCollider. As a result, GeoLocation2's check for a
		// missing Collider finds one on every copy, and toquePoi is present for it to set IdPoi.
		GameObject poi = new GameObject("poiPrefab", typeof(toquePoi), typeof(BoxCollider));
		ConRenderer(poi, "Unlit/Texture");
		Resources.Registrar(poi.name, poi);
	}
}
