/*
 * End-to-end checks of the app's jobs: each test builds the scene through Entorno, drives it with
 * typed commands and frames, and then inspects screens, labels, files in the data folder and
 * captured output. Demo button 1 loads record 380 from JSON, demo button 2 loads record 358 from
 * XML, and the photo search uses the server's foto357 and foto379 images. Some tests rebuild the
 * scene partway through to check a second start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job, through the scene the start builds, the player's frames and typed commands.</summary>
public class TrabajosTests
{
	/// <summary>
	/// Shortcut to everything printed so far since the last scene was built.
	/// </summary>
	static string Salida { get { return Entorno.Salida; } }

	/// <summary>Typed lines whose first comes a moment after the app has started.</summary>
	class Tecleado : StringReader
	{
		/// <summary>
		/// The first ReadLine sleeps 300 ms and later ones read at once, so the first line arrives
		/// a moment after the app has started.
		/// </summary>
		bool primera = true;
		public Tecleado(string lineas) : base(lineas) { }
		public override string ReadLine()
		{
			if (primera) System.Threading.Thread.Sleep(300);
			primera = false;
			return base.ReadLine();
		}
	}

	[Fact]
	public void ArranqueYSplash_MuestraAvisosEnElIdiomaDelSistemaYCompruebaLaConexion()
	{
		// A Spanish locale with no GPS, so the location notice appears in Spanish and is visible.
		Entorno.Escena("es_ES.UTF-8", gps: false);
		Splash2 splash = Entorno.Buscar<Splash2>();
		Assert.Equal("Activa el GPS para ver dónde estás", splash.LabelGPS.text);
		Assert.True(splash.ContenidoGPS.activeSelf);
		// Waits for the connection check before turning location on.
		Entorno.Hasta(() => splash.hayInternet);
		Entorno.Teclear("gps 39.47 -0.37", "wait 0.1");
		Assert.False(splash.ContenidoConexion.activeSelf);
		Assert.Equal("Activando GPS...", splash.LabelGPS.text);
		Assert.Contains("EasyAnalytics.setStartSession(True)", Salida);
		MainAplicacion2 main = Entorno.Buscar<MainAplicacion2>();
		Assert.True(main.MiembroSplash.activeSelf);
		Assert.False(main.MiembroProducto.activeSelf);

		// Location on before the app starts: the player takes that line before the first frame.
		global::Escena.Construir();
		// Rebuilds the scene and runs the player loop on the typed lines until "quit". The GPS
		// line here comes in through the player rather than Entorno.
		Reproductor.Ejecutar(new Tecleado("gps 39.47 -0.37\nwait 0.1\nquit"));
		Assert.Contains("Location Stating...", Salida);
		Assert.False(Entorno.Buscar<Splash2>().ContenidoGPS.activeSelf);
	}

	[Fact]
	public void BotonesDelSplash_FotoVolverCatalogoAyudaYVideos()
	{
		Entorno.Escena();
		MainAplicacion2 main = Entorno.Buscar<MainAplicacion2>();
		Splash2 splash = Entorno.Buscar<Splash2>();
		// The mode changes on the click, while the photo panel appears only after a short wait.
		Entorno.Teclear("click BtnFoto");
		Assert.Equal(estadoPantalla.Foto, main.modoPantalla);
		Entorno.Teclear("wait 0.05");
		Assert.True(main.PanelFoto.activeSelf);
		Assert.False(main.MiembroSplash.activeSelf);
		// Volver returns to the splash. Catalogo opens the data URL, and both video buttons play
		// the English files under the default en_US locale.
		Entorno.Teclear("click BtnVolver", "click BtnCatalogo", "click BtnVideoEjemplo", "click BtnVideoEjemplo2");
		Assert.Equal(estadoPantalla.Splash, main.modoPantalla);
		Assert.Contains("OpenURL: " + main.webServiceDatosUrl, Salida);
		Assert.Contains("PlayFullScreenMovie: videotuto_eng.mp4", Salida);
		Assert.Contains("PlayFullScreenMovie: conocejalnevan_eng.mp4", Salida);

		Entorno.Teclear("click BtnAyuda");
		Assert.True(splash.PanelAyuda.activeSelf && main.modoAyuda && !splash.ContenidoSplash.activeSelf);
		cPanelDragable paginas = Entorno.Buscar<cPanelDragable>();
		// A drag of 200 goes to page 3; once the spring stops, the pages sit at (0, 800).
		Entorno.Teclear("drag Paginas 0 200");
		Entorno.Hasta(() => !paginas.GetComponent<SpringPanel>().enabled);
		Assert.Equal(3, paginas.lastIndex);
		Assert.Contains("Paginas at (0, 800)", Reproductor.Mostrar());
		Entorno.Teclear("click BtnCerrarAyuda");
		Assert.True(!splash.PanelAyuda.activeSelf && !main.modoAyuda && splash.ContenidoSplash.activeSelf);
	}

	[Fact]
	public void ProductosDeEjemplo_CarganElRegistroJsonYElXml()
	{
		Entorno.Escena();
		// Demo returns only when the product screen, the map and every image are loaded.
		Producto2 p = Entorno.Demo("BtnEjemplo1");
		Assert.Equal("Horchata de Alboraya", p.UILabeletiquetaNombre.text);
		Assert.Equal("Horchata artesana de chufa, servida fria.", p.DescripcionInfo.text);
		Assert.Equal(64, p.texDescargadaNGUI.mainTexture.width);
		// Record 380 gives 2 images, 2 videos, 2 extras and 3 map markers.
		Assert.Equal(new[] { 2, 2, 2, 3 }, new[] { p.ContenidoImagen, p.ContenidoVideo, p.ContenidoExtras, p.ContenidoMarkers }.Select(c => c.transform.childCount));
		Assert.True(p.hayOferta && p.hayTelefono && p.hayEncuesta);
		Assert.Contains("EasyAnalytics.sendView(Horchata de Alboraya)", Salida);

		// Escape from the product screen leads to the photo screen, and BtnVolver then returns to
		// the splash.
		Entorno.Teclear("key Escape");
		Assert.Equal(estadoPantalla.Foto, p.refMainAPlicacion.modoPantalla);
		Entorno.Teclear("click BtnVolver");
		p = Entorno.Demo("BtnEjemplo2");
		Assert.Equal("Paella valenciana", p.UILabeletiquetaNombre.text);
		Assert.Equal(2, p.ContenidoImagen.transform.childCount);
		Assert.Equal(3, p.refGoogleMap.markers.Length);
		// Marker 2's latitude must match to 3 decimals.
		Assert.Equal(39.333f, p.refGoogleMap.markers[1].locations[0].latitude, 3);
		Assert.Equal("+34963000358", p.telefono);

		// A record that can't be read: the error is shown and the demo's spinner hidden.
		Entorno.Teclear("click BtnAtras", "click BtnVolver");
		// The same Producto2 is reused; a file URL that cannot be read makes the data request
		// fail.
		p.refMainAPlicacion.webServiceDatosUrl = "file:///no-existe/";
		Entorno.Teclear("click BtnEjemplo1");
		Entorno.Hasta(() => !p.Spinner.activeSelf);
		Assert.Equal(Localization.Localize("strtextoBarraErrDatos"), p.refWebcam.UILabeltextoBarra.text);
	}

	[Fact]
	public void BusquedaPorFoto_EnviaElJpegMuestraLaReticulaYAbreElProductoConLosPremiosGuardados()
	{
		Entorno.Escena();
		// A prize file saved earlier, named premio_1_antiguo.png, should be listed once the
		// product opens.
		File.Copy(Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "files", "premio380.png"), Path.Combine(Application.persistentDataPath, "premio_1_antiguo.png"));
		Producto2 p = Entorno.Buscar<Producto2>();
		// The camera input is foto357 before the photo screen opens, and the shutter starts the
		// search.
		Entorno.Teclear("camera " + Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "files", "foto357.png"), "click BtnFoto", "wait 0.1", "click BtnHacerFoto");
		// While searching, the camera plane uses the Reticula shader; once the product opens it is
		// back to Unlit/Transparent.
		Assert.Equal("Reticula", p.planoDeCamara.renderer.material.shader.name);
		Assert.Equal("Searching...", p.refWebcam.UILabeltextoBarra.text);
		Entorno.Hasta(() => p.refMainAPlicacion.modoPantalla == estadoPantalla.Producto);
		Assert.Contains("imgID: 357", Salida);
		Assert.Equal("Paella valenciana", p.UILabeletiquetaNombre.text);
		Assert.Equal("Unlit/Transparent", p.planoDeCamara.renderer.material.shader.name);
		Entorno.Hasta(() => p.hayPremiosAcumulados);
		Assert.Equal("premio_1_antiguo", p.premioArray[0].tooltip);
	}

	[Fact]
	public void PantallaDeProducto_PestanyasBotonesColumnasYAtras()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo1");
		cInterfaz ui = p.refcInterfaz;
		Assert.Equal(estadoProducto.Informacion, p.modoProducto);
		// Tabs and sections are indexed by the numeric value of estadoProducto. Each section
		// string lists the clip's active children in that mode.
		string[] tabs = { "info", "imagenes", "video", "geo", "extras", "premios", "encuesta" };
		Transform clip = ui.clip;
		string[] secciones = { "ContenidoInfo", "ContenidoImagenCentral ContenidoImagen", "ContenidoVideo", "ContenidoMapa", "ContenidoExtras", "ContenidoPremio ContenidoPremioCentral", "ContenidoEncuestas" };
		foreach (estadoProducto modo in new[] { estadoProducto.Videos, estadoProducto.Geo, estadoProducto.Imagenes, estadoProducto.Extras, estadoProducto.Encuesta, estadoProducto.Informacion })
		{
			Entorno.Teclear("click " + tabs[(int)modo]);
			Assert.Equal(modo, p.modoProducto);
			Assert.Equal(secciones[(int)modo], string.Join(" ", clip.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
		}
		Entorno.Teclear("wait 0.05");
		// Layout on the Informacion tab: clip at y 150, clip range 800 wide, video items 360 wide,
		// 2 per line.
		Assert.Equal(150, ui.clip.localPosition.y);
		Assert.Equal(800, ui.clip.GetComponent<UIPanel>().clipRange.z);
		Assert.Equal(360, p.ContenidoVideo.transform.GetChild(0).GetComponent<cItem>().fondo.GetComponent<UISprite>().width);
		Assert.Equal(2, p.ContenidoVideo.GetComponent<UIGrid>().maxPerLine);
		Entorno.Teclear("click btnOferta");
		Assert.Equal(estadoProducto.Extras, p.modoProducto);
		Entorno.Teclear("click BtnEncuesta");
		Assert.Equal(estadoProducto.Encuesta, p.modoProducto);
		Entorno.Teclear("click BtnPremio", "click btnTelefono");
		Assert.Contains("OpenURL: tel://+34963000380", Salida);

		Entorno.Teclear("click BtnAtras");
		Assert.Equal(estadoPantalla.Foto, p.refMainAPlicacion.modoPantalla);
		// Going back empties the image, marker and survey-answer containers.
		Assert.Equal(0, p.ContenidoImagen.transform.childCount + p.ContenidoMarkers.transform.childCount + p.ContenidoRespuestasEncuestas.transform.childCount);
		// From the help pages, back leads to them again.
		Entorno.Teclear("click BtnVolver", "click BtnAyuda");
		// A product opened while the help pages are showing goes back to the splash with help
		// still open.
		p = Entorno.Demo("BtnEjemplo2");
		Assert.False(p.refMainAPlicacion.MiembroSplash.activeSelf);
		Entorno.Teclear("click BtnAtras");
		Assert.Equal(estadoPantalla.Splash, p.refMainAPlicacion.modoPantalla);
		Assert.True(p.refMainAPlicacion.MiembroSplash.activeSelf && Entorno.Buscar<Splash2>().PanelAyuda.activeSelf);
	}

	[Fact]
	public void Galeria_EscalaLasImagenesYPoneLaElegidaEnElCentro()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo1");
		// The second gallery image loads at 512 wide.
		UITexture segunda = p.ContenidoImagen.transform.GetChild(1).Find("Imagen").GetComponent<UITexture>();
		Assert.Equal(512, segunda.mainTexture.width);
		Assert.Equal("Horchata de Alboraya frontal", p.UILabelImagenCentral.text);
		Entorno.Teclear("click imagenes", "click Image Button 2", "wait 0.05");
		Assert.Same(segunda.mainTexture, p.texImagenCentralNGUI.mainTexture);
		Assert.Equal("Horchata de Alboraya lateral", p.UILabelImagenCentral.text);
		// cStrech fits the tall picture (30x40, listed as 100x133) to the space: 600*0.9 high.
		Assert.Equal(540, p.texImagenCentralNGUI.height);
		// 540·100/133 ≈ 406, so the width follows the listed proportions; the 30x40 pixels would
		// give 405.
		Assert.Equal(406, p.texImagenCentralNGUI.width);
	}

	[Fact]
	public void Videos_ElElegidoSeDescargaYSeReproduceYElAutomaticoArranca()
	{
		Entorno.Escena();
		Entorno.Demo("BtnEjemplo1");
		// Video 2 of record 380 is downloaded into the data folder as video380b.mp4 and played
		// from its file URL.
		Entorno.Teclear("click video", "click Image Button 2");
		string fichero = Path.Combine(Application.persistentDataPath, "video380b.mp4");
		Entorno.Hasta(() => Salida.Contains("PlayFullScreenMovie: file://" + fichero));
		Assert.True(File.Exists(fichero));

		Entorno.Teclear("click BtnAtras", "click BtnVolver");
		Entorno.Demo("BtnEjemplo2");
		// Record 358 starts its automatic video, video358a.mp4, full screen with aspect fit.
		Entorno.Hasta(() => Salida.Contains("video358a.mp4 (Full, AspectFit)"));
	}

	[Fact]
	public void ExtrasYOfertas_AbrenSuDireccion()
	{
		Entorno.Escena();
		Entorno.Demo("BtnEjemplo2");
		// Button 1 is the extra and button 2 the offer, whose URL lives under the vendor's files
		// folder.
		Entorno.Teclear("click extras", "click Image Button 1", "click Image Button 2");
		Assert.Contains("OpenURL: http://www.example.com/extra358", Salida);
		Assert.Contains("OpenURL: http://visualsearch.vendor.example/sites/default/files/oferta358.txt", Salida);
	}

	[Fact]
	public void Mapa_ZoomTipoPosicionDesplazamientoYPuntoSeleccionado()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo1");
		GoogleMap2 mapa = p.refGoogleMap;
		// The map image is 569 wide, and its stretch keeps the same initial width.
		Assert.Equal(569, p.texImagenMapaNGUI.mainTexture.width);
		Assert.Equal(569, p.texImagenMapaNGUI.GetComponent<UIStretch>().initialSize.x);
		Assert.Equal(39.47f, mapa.centerLocation.latitude, 3);
		// Each zoom and type change reloads the map, so each waits for mapaCargado before the next
		// click.
		Entorno.Teclear("click geo", "click BtnZoomIn");
		Entorno.Hasta(() => p.mapaCargado);
		Entorno.Teclear("click BtnTipoMapa");
		Assert.Equal(16, mapa.zoom);
		Assert.Equal(GoogleMap2.MapType.Satellite, mapa.mapType);
		Entorno.Hasta(() => p.mapaCargado);
		Entorno.Teclear("click BtnZoomOut");
		Assert.Equal(15, mapa.zoom);
		Entorno.Hasta(() => p.mapaCargado);

		// Button 3 centres on marker index 2, named Alboraya, 3 km away, with the path ending at
		// that marker.
		Entorno.Teclear("click Image Button 3");
		Assert.Equal(2, mapa.poiToCenter);
		Assert.Equal("Alboraya", p.situacion);
		Entorno.Hasta(() => p.mapaCargado);
		Assert.Equal("3 Kms", p.distancia);
		Assert.Equal(39.493f, mapa.paths[0].locations[1].latitude, 3);
		// A drag shifts scrollMap, and lifting the finger reloads the map.
		Entorno.Teclear("touch moved 10 -20");
		Assert.NotEqual(Vector2.zero, p.scrollMap);
		Entorno.Teclear("touch ended");
		Assert.False(p.mapaCargado);
		Entorno.Hasta(() => p.mapaCargado);
		// Where-am-I clears the chosen point and the scroll.
		Entorno.Teclear("click BtnDondeEstoy");
		Assert.Equal(-1, mapa.poiToCenter);
		Assert.Equal(Vector2.zero, p.scrollMap);
	}

	[Fact]
	public void Guiado_CreaUnPuntoPorMarcadorQueAlTocarloSeSelecciona()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo2");
		// Guidance without a chosen point only shows a message and creates no points.
		Entorno.Teclear("click geo", "click BtnGuiame");
		Assert.Equal("Select a point on the map first", p.etiquetaLugar.text);
		Assert.True(p.etiquetaLugar.gameObject.activeInHierarchy && !p.ContenedorInfoPoi.activeSelf);
		Assert.False(p.refGeoLocation.poisCreados);
		Entorno.Teclear("click Image Button 1", "click BtnGuiame", "wait 0.05");
		Assert.True(p.modoGeo && p.refMainAPlicacion.MiembroGeo.activeSelf);
		// One touch point per marker, numbered 0, 1 and 2 in marker order.
		toquePoi[] pois = p.refGeoLocation.contenedorPois.Cast<Transform>().Select(t => t.GetComponent<toquePoi>()).ToArray();
		Assert.Equal(new[] { 0, 1, 2 }, pois.Select(t => t.IdPoi));
		// Albufera lies south of the device: its point stands behind the camera.
		Assert.True(pois[1].transform.localPosition.z < 0);
		// Tapping the third point selects Ruzafa.
		Entorno.Teclear("tap Poi2");
		Assert.Equal("Ruzafa", p.etiquetaLugar.text);
		// Pressing guidance again leaves geo mode and removes every point.
		Entorno.Teclear("click BtnGuiame", "wait 0.05");
		Assert.False(p.modoGeo || p.refGeoLocation.poisCreados);
		Assert.Equal(0, p.refGeoLocation.contenedorPois.childCount);
	}

	[Fact]
	public void Premios_SeGuardanSeListanSeEligenYSeCanjean()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo1");
		// Record 380 saves its prize as number 2.
		string premio = Path.Combine(Application.persistentDataPath, "premio_2_premio380.png");
		Entorno.Hasta(() => File.Exists(premio) && p.PanelRegalo.activeSelf);
		// With none saved yet, the prize sections are hidden; a prize found later shows them again.
		Entorno.Teclear("click BtnPremio");
		Assert.False(p.ContenidoPremio.activeSelf || p.ContenidoPremioCentral.activeSelf);
		// Accepting the found prize makes the prize tab show the saved file and its name up to the
		// dot.
		Entorno.Teclear("click BtnRegaloEncontrado", "wait 0.2", "click premios");
		Assert.Equal(estadoProducto.Premio, p.modoProducto);
		Assert.True(p.ContenidoPremio.activeSelf && p.ContenidoPremioCentral.activeSelf);
		Assert.True(p.btnPremio.activeSelf);
		Assert.Equal("premio_2_premio380", p.UILabelPremioCentral.text);
		Entorno.Teclear("click BtnCanjear");
		Assert.True(p.PanelCanjearPregunta.activeSelf);
		// Saying no keeps the file and shows the coupon.
		Entorno.Teclear("click BtnCanjearNo");
		Assert.True(p.PanelCanjearCupon.activeSelf && File.Exists(premio));
		// Saying yes deletes the prize file, leaving no saved prizes.
		Entorno.Teclear("click BtnCanjear", "click BtnCanjearSi", "wait 0.2");
		Assert.False(File.Exists(premio));
		Assert.False(p.hayPremiosAcumulados);

		// Already owned: the prize is only offered, and the offer can be dismissed.
		File.WriteAllBytes(premio, new byte[] { 1 });
		// Reopening record 380 with its prize file present only offers the prize, and dismissing
		// the offer clears it.
		Entorno.Teclear("click BtnAtras", "click BtnVolver");
		p = Entorno.Demo("BtnEjemplo1");
		Assert.True(p.PanelRegaloSigueIntentando.activeSelf);
		Entorno.Teclear("click BtnSigueIntentando");
		Assert.False(p.PanelRegaloSigueIntentando.activeSelf || p.ofrecePremio);
	}

	[Fact]
	public void Encuesta_CadaRespuestaMuestraLaSiguienteYAlFinalSeEnvianConSusPreguntas()
	{
		Entorno.Escena();
		Producto2 p = Entorno.Demo("BtnEjemplo2");
		Entorno.Teclear("click encuesta");
		Transform preguntas = p.ContenidoRespuestasEncuestas.transform;
		Assert.True(preguntas.GetChild(0).gameObject.activeSelf && !preguntas.GetChild(1).gameObject.activeSelf);
		Entorno.Teclear("click Image Button 1", "wait 0.05");
		Assert.True(!preguntas.GetChild(0).gameObject.activeSelf && preguntas.GetChild(1).gameObject.activeSelf);
		Entorno.Teclear("click Image Button 2");
		Assert.Equal(estadoProducto.Informacion, p.modoProducto);
		// The server appends each survey it receives to the answers file, and the test waits for
		// this record's line.
		Entorno.Hasta(() => File.Exists(Entorno.Respuestas) && File.ReadAllText(Entorno.Respuestas).Contains("IdImagen=358&Encuesta1=¿Has probado la paella?&Valor1=1&Encuesta2=¿Que prefieres?&Valor2=2"));
		// A second survey sends only its own answers.
		Entorno.Teclear("click BtnAtras", "click BtnVolver");
		Entorno.Demo("BtnEjemplo2");
		// Answers 2 then 1; the last line must hold only these answers, not the first survey's.
		Entorno.Teclear("click encuesta", "click Image Button 2", "wait 0.05", "click Image Button 1");
		Entorno.Hasta(() => File.ReadAllLines(Entorno.Respuestas).Last() == "IdImagen=358&Encuesta1=¿Has probado la paella?&Valor1=2&Encuesta2=¿Que prefieres?&Valor2=1");
	}

	[Fact]
	public void Teclas_EscapeVuelveAtrasPorPantallaYHomeSale()
	{
		Entorno.Escena();
		MainAplicacion2 main = Entorno.Buscar<MainAplicacion2>();
		// Escape steps back one screen at a time: product, then photo with the viewfinder shown,
		// then splash, then quit. Quitting logs the session end as False.
		Entorno.Teclear("camera " + Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "files", "foto379.png"), "click BtnFoto", "wait 0.05", "click BtnHacerFoto");
		Entorno.Hasta(() => main.modoPantalla == estadoPantalla.Producto);
		Entorno.Teclear("key Escape");
		Assert.Equal(estadoPantalla.Foto, main.modoPantalla);
		Assert.True(main.refWebcam.Visor.activeSelf);
		Entorno.Teclear("key Escape");
		Assert.Equal(estadoPantalla.Splash, main.modoPantalla);
		Entorno.Teclear("key Escape");
		Assert.True(Reproductor.terminado);
		Assert.Contains("EasyAnalytics.setStartSession(False)", Salida);

		// A fresh scene checks Home: it quits and turns the camera off.
		Entorno.Escena();
		Entorno.Teclear("key Home");
		Assert.True(Reproductor.terminado);
		Assert.False(Entorno.Buscar<MainAplicacion2>().camaraActiva);
	}

	[Fact]
	public void FondoDeCamara_TexturaMallaYCamaraOrtograficaYFormatoDelFotograma()
	{
		Entorno.Escena();
		Entorno.Teclear("click BtnFoto", "wait 0.05");
		Producto2 p = Entorno.Buscar<Producto2>();
		// The camera background is a 4-vertex quad with a 1024-wide texture under an orthographic
		// ARCamera of size 1. The RGB888 frame format is registered and the focus is continuous
		// auto.
		Texture textura = p.planoDeCamara.renderer.material.mainTexture;
		Assert.Equal(1024, textura.width);
		Assert.Equal(4, p.planoDeCamara.GetComponent<MeshFilter>().mesh.vertices.Length);
		Camera arCamera = GameObject.Find("ARCamera").GetComponent<Camera>();
		Assert.True(arCamera.orthographic);
		Assert.Equal(1f, arCamera.orthographicSize);
		Assert.True(Entorno.Buscar<TakePicture2>().m_RegisteredFormat);
		Assert.NotNull(CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.RGB888));
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.foco);

		// A new camera image replaces the texture with one 64 pixels wide.
		Entorno.Teclear("camera " + Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "files", "foto379.png"), "wait 0.05");
		Assert.NotSame(textura, p.planoDeCamara.renderer.material.mainTexture);
		Assert.Equal(64, p.planoDeCamara.renderer.material.mainTexture.width);
	}

	[Fact]
	public void EjemplosDelMotor_TestJsonCambioDeMaterialYEquipo()
	{
		Entorno.Escena();
		// The engine examples print their JSON fields at startup.
		Assert.Contains("nombreproducto Jamon serrano", Salida);
		Assert.Contains("categorias['tid'][0]: 4", Salida);
		Assert.Contains("imagen_64['value'][0]: imagen", Salida);

		Renderer r = GameObject.Find("Cambio").renderer;
		Texture tex = r.material.mainTexture;
		Material primero = r.material;
		// Each click cycles the material: Unlit/Texture, then Transparent/Diffuse, then back to
		// the first material with the same texture.
		Entorno.Teclear("gui Cambio");
		Assert.Equal("Unlit/Texture", r.material.shader.name);
		Entorno.Teclear("gui Cambio");
		Assert.Equal("Transparent/Diffuse", r.material.shader.name);
		Entorno.Teclear("gui Cambio");
		Assert.Same(primero, r.material);
		Assert.Same(tex, r.material.mainTexture);

		// The equipment starts with a sword and a helmet, no EquipItems exists, and random equip
		// brings the count to 3.
		InvEquipment equipo = Entorno.Buscar<InvEquipment>();
		Assert.Equal(new[] { "Sword", "Helmet" }, equipo.equipped.Select(i => i.baseItem.name));
		Assert.Null(Entorno.Buscar<EquipItems>());
		Entorno.Teclear("click BtnEquipRandom");
		Assert.Equal(3, equipo.equipped.Count);
	}
}
