using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;
using Campo = System.ValueTuple<string, System.Collections.Generic.Dictionary<string, string>[]>;

/// <summary>The rules the jobs rest on, fed with records of other values from a file:// site.</summary>
public class ReglasTests : IDisposable
{
	/// <summary>
	/// Flags for reaching the private instance fields and methods of Producto2 and Webcam2 through
	/// reflection.
	/// </summary>
	const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// Fields the JSON record always carries. Each starts as an empty array, so a field a test does
	/// not supply is present but empty rather than absent.
	/// </summary>
	static readonly string[] CamposFicha = { "imagenes", "videos", "extras", "ofertas", "geo", "latitud", "longitud", "autovideo",
		"num_premios", "num_veces", "hits", "premio", "encuesta", "telefono" };
	/// <summary>
	/// Every folder made by Temporal during this test, deleted in Dispose.
	/// </summary>
	readonly List<string> temporales = new List<string>();

	public void Dispose()
	{
		// The try sits inside the loop, so a folder that cannot be deleted with an IOException
		// does not stop the others from being removed.
		foreach (string d in temporales) try { Directory.Delete(d, true); } catch (IOException) { }
	}

	/// <summary>
	/// A unique folder with rest/node, where Cargar writes the records, and sites/default/files,
	/// where prize and offer files live.
	/// </summary>
	string Temporal()
	{
		string d = Path.Combine(Path.GetTempPath(), "reglas-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(d, "rest", "node"));
		Directory.CreateDirectory(Path.Combine(d, "sites", "default", "files"));
		temporales.Add(d);
		return d;
	}

	static Dictionary<string, string> I(params string[] kv)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
		return d;
	}

	/// <summary>
	/// Pairs the field name, with the field_ficha_ prefix added, with its items. The same prefix is
	/// used for CamposFicha in the JSON branch.
	/// </summary>
	static Campo C(string campo, params Dictionary<string, string>[] items) { return new Campo("field_ficha_" + campo, items); }
	/// <summary>
	/// Each value becomes an item with the single key "value". With no values the item array is
	/// empty, and Cargar then leaves the field out (XML) or empty (JSON), which is how a test
	/// removes hits or num_veces.
	/// </summary>
	static Campo V(string campo, params string[] valores) { return C(campo, valores.Select(v => I("value", v)).ToArray()); }

	/// <summary>Product record 380 (JSON, after marker 379) or 358 (XML, after marker 357) written to the
	/// site folder, loaded as the demo buttons do until the product screen shows.</summary>
	static Producto2 Cargar(string sitio, bool xml, params Campo[] campos)
	{
		// Each record needs its marker node beside it: 357 for the XML demo and 379 for the JSON
		// one.
		string marcador = xml ? "357" : "379", nodos = Path.Combine(sitio, "rest", "node");
		// The marker is copied from the server's default data and stored without an extension
		// under rest/node.
		File.Copy(Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "nodes", marcador + (xml ? ".xml" : ".json")), Path.Combine(nodos, marcador));
		string ficha;
		if (xml)
		{
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><title>Prueba</title>");
			// Fields with no items are skipped, so in XML they are absent rather than empty.
			foreach (Campo c in campos.Where(c => c.Item2.Length > 0))
			{
				// A field becomes <field_ficha_X><und><item>…</item></und>, with one child element
				// per key. V("hits", "15") yields
				// <field_ficha_hits><und><item><value>15</value></item></und></field_ficha_hits>.
				// Values are XML-escaped and keys are used as element names unchanged.
				sb.Append("<" + c.Item1 + "><und>");
				foreach (Dictionary<string, string> item in c.Item2)
					sb.Append("<item>" + string.Concat(item.Select(p => "<" + p.Key + ">" + System.Security.SecurityElement.Escape(p.Value) + "</" + p.Key + ">")) + "</item>");
				sb.Append("</und></" + c.Item1 + ">");
			}
			ficha = sb.Append("</result>").ToString();
		}
		else
		{
			// The JSON record starts with a title, an empty body and every CamposFicha field as an
			// empty array.
			Dictionary<string, object> d = new Dictionary<string, object> { ["title"] = "Prueba", ["body"] = new object[0] };
			foreach (string c in CamposFicha) d["field_ficha_" + c] = new object[0];
			// A supplied field replaces its empty array with an object {"und": [items]}, mirroring
			// the XML und wrapper.
			foreach (Campo c in campos.Where(c => c.Item2.Length > 0)) d[c.Item1] = new Dictionary<string, object> { ["und"] = c.Item2 };
			ficha = JsonSerializer.Serialize(d);
		}
		// The record is written under the number the marker leads to: 358 after 357, 380 after
		// 379.
		File.WriteAllText(Path.Combine(nodos, xml ? "358" : "380"), ficha);
		Producto2 p = Entorno.Buscar<Producto2>();
		// Points the app's data URL at the temporary site, with the trailing slash, so the demo
		// reads these files instead of the server.
		p.refMainAPlicacion.webServiceDatosUrl = "file://" + sitio + "/";
		Splash2 splash = Entorno.Buscar<Splash2>();
		// Demo 2 reads the XML pair and demo 1 the JSON pair, matching the files written above.
		if (xml) splash.mostrarEjemplo2(); else splash.mostrarEjemplo1();
		// Waits only for the product screen, then runs one more frame. This check does not wait
		// for images or the map, unlike Entorno.Demo.
		Entorno.Hasta(() => p.refMainAPlicacion.modoPantalla == estadoPantalla.Producto);
		Reproductor.Frame();
		// Any error the player collected while loading fails the test, so a record the app cannot
		// parse is caught here.
		Assert.Empty(Reproductor.errores);
		return p;
	}

	/// <summary>A PNG of grey levels given by (x, y from the top).</summary>
	string Png(int ancho, int alto, Func<int, int, int> gris)
	{
		// Three bytes per pixel, all set to the same grey, written as RGB.
		byte[] px = new byte[ancho * alto * 3];
		// i / 3 is the pixel index, taken in rows from the top. With ancho 64, byte 200 is pixel
		// 66, which is x 2, y 1. The int is cast unchecked to byte, so levels above 255 wrap.
		for (int i = 0; i < px.Length; i++) px[i] = (byte)gris(i / 3 % ancho, i / 3 / ancho);
		// Each PNG gets its own folder, so two images in one test never overwrite each other.
		string f = Path.Combine(Temporal(), "foto.png");
		using (FileStream s = File.Create(f))
			new StbImageWriteSharp.ImageWriter().WritePng(px, ancho, alto, StbImageWriteSharp.ColorComponents.RedGreenBlue, s);
		return f;
	}

	static string[] Premios()
	{
		// Sorted names of files in the data folder that contain "premio". Sorting keeps
		// before-and-after comparisons independent of directory order.
		return Directory.GetFiles(Application.persistentDataPath).Select(Path.GetFileName).Where(n => n.Contains("premio")).OrderBy(n => n).ToArray();
	}

	/// <summary>
	/// With num_premios 3 and num_veces 5, a prize is saved as premio_{hits/5}_regalo.png when hits
	/// is a multiple of 5 and hits/5 ≤ 3. So 15 gives premio_3 and 0 gives premio_0, while 7 (not a
	/// multiple) and 20 (4 &gt; 3) give nothing. An existing prize file, or an empty num_veces,
	/// also gives nothing.
	/// </summary>
	[Theory]
	[InlineData(true, 15, false, "premio_3_regalo.png")]
	[InlineData(false, 0, false, "premio_0_regalo.png")]
	[InlineData(false, 7, false, null)]
	[InlineData(true, 20, false, null)]
	[InlineData(true, 5, true, null)]
	[InlineData(true, 0, false, null, null)]
	[InlineData(false, 0, false, null, null)]
	[InlineData(false, -1, false, "premio_0_regalo.png")]
	public void Premio_SeDescargaCadaNumVecesHastaNumPremiosYSoloSiNoSeTiene(bool xml, int hits, bool yaTiene, string esperado, string veces = "5")
	{
		Entorno.Escena();
		string sitio = Temporal();
		// Gives the served file distinct content, so the last assert proves the saved prize is a
		// copy of srv.png.
		File.WriteAllText(Path.Combine(sitio, "sites", "default", "files", "srv.png"), "del servidor");
		if (yaTiene) File.WriteAllText(Path.Combine(Application.persistentDataPath, "premio_1_srv.png"), "antiguo");
		string[] antes = Premios();
		// Without a visit count no prize is given, and the record still shows; hits -1: no hits field, counted as 0.
		Producto2 p = Cargar(sitio, xml, V("num_premios", "3"), veces == null ? V("num_veces") : V("num_veces", veces), hits < 0 ? V("hits") : V("hits", hits.ToString()),
			C("premio", I("filename", "regalo.png", "uri", "public://srv.png")));
		// Waits for the file only when one is expected. The fixed 0.1 s wait below gives an
		// unexpected download time to appear before the listing is compared.
		if (esperado != null) Entorno.Hasta(() => File.Exists(Path.Combine(Application.persistentDataPath, esperado)));
		Entorno.Teclear("wait 0.1");
		// A prize is offered in every case, even when nothing is saved.
		Assert.True(p.ofrecePremio);
		Assert.Equal(esperado != null, p.hayPremio);
		// The listing must equal the earlier one plus at most the expected name. An existing
		// premio_1_srv.png therefore stays, and nothing else appears.
		Assert.Equal(antes.Concat(esperado == null ? new string[0] : new[] { esperado }).OrderBy(n => n), Premios());
		if (esperado != null) Assert.Equal("del servidor", File.ReadAllText(Path.Combine(Application.persistentDataPath, esperado)));
	}

	/// <summary>
	/// Entries are Question(answer;answer). An entry with no text before '(' or with no '(' at all
	/// sets hayEncuesta to false. Well-formed entries are still built into question panels, as the
	/// count check below shows.
	/// </summary>
	[Theory]
	[InlineData(false, "Mi color?(Rojo;Azul)|Talla?(S;M;L)", true)]
	[InlineData(true, "Mi color?(Rojo;Azul)|Talla?(S;M;L)", true)]
	[InlineData(false, "Mi color?(Rojo;Azul)|(Rojo;Azul)|Sin corchetes", false)]
	[InlineData(true, "Mi color?(Rojo;Azul)|(Rojo;Azul)|Sin corchetes", false)]
	public void Encuesta_CadaEntradaDaUnaPreguntaOcultaConSusRespuestasYUnaMalFormadaLaAnula(bool xml, string entradas, bool hay)
	{
		Entorno.Escena();
		Producto2 p = Cargar(Temporal(), xml, V("encuesta", entradas.Split('|')));
		Assert.Equal(hay, p.hayEncuesta);
		// IndexOf('(') > 0 keeps only entries with question text before the bracket. In the
		// failing cases that is just "Mi color?(Rojo;Azul)".
		string[] validas = entradas.Split('|').Where(e => e.IndexOf('(') > 0).ToArray();
		Transform preguntas = p.ContenidoRespuestasEncuestas.transform;
		Assert.Equal(validas.Length, preguntas.childCount);
		for (int i = 0; i < validas.Length; i++)
		{
			Transform q = preguntas.GetChild(i);
			// Panels are named by zero-based position and all start hidden. Opening the survey tab
			// is what shows the first one.
			Assert.Equal("ContenidoRespuestas" + i, q.name);
			Assert.False(q.gameObject.activeSelf);
			// The label is the text before '(', for example "Talla?".
			Assert.Equal(validas[i].Split('(')[0], q.FindChild("Etiqueta").GetComponent<UILabel>().text);
			Transform caja = q.GetChild(1).FindChild("Caja");
			// Splitting on both brackets and taking part 1 gives the answer list. "Talla?(S;M;L)"
			// yields S, M and L, which must match the Caja labels in order.
			Assert.Equal(validas[i].Split('(', ')')[1].Split(';'), caja.Cast<Transform>().Select(t => t.FindChild("Etiqueta").GetComponent<UILabel>().text));
		}
	}

	[Fact]
	public void Encuesta_CadaRespuestaAnyadePreguntaYValorYTrasLaUltimaSeEnviaConEspaciosEscapados()
	{
		Entorno.Escena();
		Producto2 p = Cargar(Temporal(), false, V("encuesta", "Mi color?(Rojo;Azul)", "Talla?(S;M;L)"));
		// Private field that collects the answers as a query string, read back after each click.
		FieldInfo respuestas = typeof(Producto2).GetField("strRespuestasEncuesta", Privado);
		Transform preguntas = p.ContenidoRespuestasEncuestas.transform;
		// Button numbers are 1-based answer values: "Image Button 2" on the first question records
		// Valor1=2 (Azul).
		Entorno.Teclear("click encuesta", "click Image Button 2", "wait 0.05");
		Assert.Equal("&Encuesta1=Mi color?&Valor1=2", respuestas.GetValue(p));
		Assert.False(preguntas.GetChild(0).gameObject.activeSelf);
		// After an answer the current panel hides and the next one shows, while the survey stays
		// pending.
		Assert.True(preguntas.GetChild(1).gameObject.activeSelf);
		Assert.True(p.hayEncuesta);
		Entorno.Teclear("click Image Button 3", "wait 0.05");
		Assert.Equal("&Encuesta1=Mi color?&Valor1=2&Encuesta2=Talla?&Valor2=3", respuestas.GetValue(p));
		// After the last answer the survey counts as done and the screen returns to Informacion.
		Assert.False(p.hayEncuesta);
		// In the requested URL only the spaces are escaped to %20. The '?' and '&' in the
		// questions stay as they are, and the record id 380 is passed as IdImagen.
		Assert.Equal(estadoProducto.Informacion, p.modoProducto);
		// The file:// site has no survey script: the failed read names the URL that was asked for.
		Assert.Contains("encuesta.php?IdImagen=380&Encuesta1=Mi%20color?&Valor1=2&Encuesta2=Talla?&Valor2=3'", Entorno.Salida);
	}

	[Theory]
	[InlineData(false, 2)]
	[InlineData(false, 0)]
	[InlineData(true, 0)]
	public void Ofertas_VanDetrasDeLosExtrasConLaUrlDeSuFichero(bool xml, int extras)
	{
		Entorno.Escena();
		string sitio = Temporal();
		// With extras 0 the extras field is empty, and the two offers are the whole list.
		Producto2 p = Cargar(sitio, xml,
			C("extras", Enumerable.Range(1, extras).Select(i => I("title", "Extra " + i, "url", "http://e.example/" + i)).ToArray()),
			C("ofertas", I("description", "Oferta A", "filename", "a.txt", "uri", "public://d/a.txt"), I("description", "Oferta B", "filename", "b.txt", "uri", "public://b.txt")));
		string ficheros = "file://" + sitio + "/sites/default/files/";
		IEnumerable<string> esperado = Enumerable.Range(1, extras).Select(i => "Extra " + i + " http://e.example/" + i)
			.Concat(new[] { "Oferta A " + ficheros + "a.txt", "Oferta B " + ficheros + "b.txt" });
		// Each entry's text is the title or description, and its tooltip the URL.
		Assert.Equal(esperado, p.extraArray.Select(g => g.text + " " + g.tooltip));
		// numExtras counts only the extras, while the container holds extras plus both offers.
		Assert.Equal(extras, p.numExtras);
		Assert.True(p.hayOferta);
		Assert.Equal(extras + 2, p.ContenidoExtras.transform.childCount);
	}

	/// <summary>
	/// A flat grey picture never matches. The first three misses show "not found" plus tips 1, 2
	/// and 3, and later misses show only "not found". After a match and a return to the photo
	/// panel, the next miss starts again at tip 1.
	/// </summary>
	[Fact]
	public void FotoSinCoincidencia_DaLosConsejos1a3YLuegoSoloElAvisoYUnaCoincidenciaReinicia()
	{
		Entorno.Escena();
		Webcam2 w = Entorno.Buscar<Webcam2>();
		// A uniform 64x48 picture at grey level 128.
		string liso = Png(64, 48, (x, y) => 128), nf = Localization.Localize("strtextoBarraImagenNoEncontrada");
		string foto379 = Path.Combine(Servidor.ServidorPruebas.CarpetaDatosPorDefecto(), "files", "foto379.png");
		// Sets the camera input, presses the shutter, and waits until searching is over and the
		// label no longer reads "searching". It then returns the label.
		Func<string, string> foto = camara =>
		{
			Entorno.Teclear("camera " + camara, "click BtnHacerFoto");
			Entorno.Hasta(() => !w.estadoBuscadoImagen && w.UILabeltextoBarra.text != Localization.Localize("strtextoBarraBuscando"));
			return w.UILabeltextoBarra.text;
		};
		// Opens the photo screen once; each shot afterwards repeats only the shutter.
		Entorno.Teclear("click BtnFoto");
		for (int i = 1; i <= 3; i++) Assert.Equal(nf + "\n" + Localization.Localize("strConsejo" + i), foto(liso));
		Assert.Equal(nf, foto(liso));
		Assert.Equal(nf, foto(liso));
		Assert.Equal(Localization.Localize("strtextoBarraImagenEncontrada"), foto(foto379));
		Entorno.Hasta(() => w.refMainAPlicacion.modoPantalla == estadoPantalla.Producto);
		// Escape from the product screen leads back to the photo panel, where the miss count is
		// checked again.
		Entorno.Teclear("key Escape");
		Entorno.Hasta(() => w.refMainAPlicacion.PanelFoto.activeSelf);
		Assert.Equal(nf + "\n" + Localization.Localize("strConsejo1"), foto(liso));
	}

	/// <summary>
	/// The timeout coroutine is stepped by hand with deltaTime forced to 30, so a few steps are
	/// enough to pass 60 seconds.
	/// </summary>
	[Fact]
	public void TiempoAgotado_Tras60SegundosDeFramesCancelaLaBusquedaSalvoQueHayaRespuesta()
	{
		Entorno.Escena();
		Webcam2 w = Entorno.Buscar<Webcam2>();
		FieldInfo recibido = typeof(Webcam2).GetField("dataRecived", Privado);
		MethodInfo timeOut = typeof(Webcam2).GetMethod("timeOut", Privado);
		string normal = w.UILabeltextoBarra.text;
		// deltaTime is global to the player, so it is restored in finally for the tests that
		// follow.
		float dt = Time.deltaTime;
		try
		{
			Time.deltaTime = 30;
			w.estadoBuscadoImagen = w.estadoBuscadoInfo = true;
			// With an answer already received, the coroutine ends on its first step and leaves
			// both search flags and the label untouched.
			recibido.SetValue(w, true);
			Assert.False(((IEnumerator)timeOut.Invoke(w, null)).MoveNext());
			Assert.True(w.estadoBuscadoImagen && w.estadoBuscadoInfo);
			Assert.Equal(normal, w.UILabeltextoBarra.text);

			recibido.SetValue(w, false);
			IEnumerator cuenta = (IEnumerator)timeOut.Invoke(w, null);
			// Without an answer, the first two steps yield while still searching. The third ends
			// the coroutine, clears both flags, shows "not found" and marks the answer as
			// received.
			Assert.True(cuenta.MoveNext());
			Assert.True(cuenta.MoveNext());
			Assert.True(w.estadoBuscadoImagen && w.estadoBuscadoInfo);
			Assert.False(cuenta.MoveNext());
			Assert.False(w.estadoBuscadoImagen || w.estadoBuscadoInfo);
			Assert.Equal(Localization.Localize("strtextoBarraImagenNoEncontrada"), w.UILabeltextoBarra.text);
			Assert.True((bool)recibido.GetValue(w));
		}
		finally { Time.deltaTime = dt; }
	}

	/// <summary>
	/// Haversine distance, called with longitude first and rounded to one decimal. Exact equality
	/// is asserted. One degree of longitude on the equator is 2π·6371/360 ≈ 111.195 km, which
	/// rounds to 111.2.
	/// </summary>
	[Theory]
	[InlineData(-0.3763f, 39.4699f, -3.7038f, 40.4168f, 302.6)]
	[InlineData(0f, 0f, 1f, 0f, 111.2)]
	public void Distancia_HaversineEnKmConUnDecimal(float lon1, float lat1, float lon2, float lat2, double km)
	{
		Entorno.Escena();
		Assert.Equal(km, Entorno.Buscar<GoogleMap2>().CalcDistance(lon1, lat1, lon2, lat2));
	}

	/// <summary>
	/// The GPS position is set to 39.5, -0.5. Scroll x is added to the latitude and scroll y
	/// subtracted from the longitude: (0.25, 0.5) gives 39.75, -1. With a chosen point the same
	/// shift applies to the marker: 40.25 + 0.25, -3.75 - 0.5.
	/// </summary>
	[Theory]
	[InlineData(0f, 0f, false, "39.5,-0.5")]
	[InlineData(0.25f, 0.5f, false, "39.75,-1")]
	[InlineData(0f, 0f, true, "40.25,-3.75")]
	[InlineData(0.25f, 0.5f, true, "40.5,-4.25")]
	[InlineData(0f, 0f, false, "39.46,-0.37", false)]
	public void Mapa_CentroDelGpsMovidoPorElScrollOEnElPuntoElegidoConCaminoYDistancia(float sx, float sy, bool punto, string centro, bool gps = true)
	{
		Entorno.Escena();
		// With location off the map keeps its default centre.
		Entorno.Teclear(gps ? "gps 39.5 -0.5" : "gps off");
		GoogleMap2 mapa = Entorno.Buscar<GoogleMap2>();
		// A single red marker labelled "0" at 40.25, -3.75, with an empty address.
		GoogleMapMarker m = new GoogleMapMarker { color = GoogleMapColor.red, label = "0", locations = new[] { new GoogleMapLocation { address = "", latitude = 40.25f, longitude = -3.75f } } };
		mapa.markers = new[] { m };
		// poiToCenter 0 centres on that marker, and -1 centres on the GPS position.
		mapa.poiToCenter = punto ? 0 : -1;
		mapa.refProducto.scrollMap = new Vector2(sx, sy);
		string consulta = Peticion(mapa.cargarMapa);
		// The listener closes without an answer: the failed request hides the spinner.
		Entorno.Hasta(() => !mapa.refProducto.Spinner.activeSelf);
		// Through a proxy the request line carries the absolute URL, so the centre and zoom can be
		// read straight from it.
		Assert.StartsWith("GET http://maps.googleapis.com/maps/api/staticmap?center=" + centro + "&zoom=15&", consulta);
		if (punto)
		{
			// With a chosen point, a red path of weight 5 runs from the GPS position to the
			// marker, and the distance text is CalcDistance plus " Kms".
			Assert.Contains("&path=weight:5|color:red|39.5,-0.5|40.25,-3.75&", consulta);
			Assert.Equal(new[] { 39.5f, -0.5f, 40.25f, -3.75f }, mapa.paths[0].locations.SelectMany(l => new[] { l.latitude, l.longitude }));
			Assert.Equal(mapa.CalcDistance(-0.5f, 39.5f, -3.75f, 40.25f) + " Kms", mapa.refProducto.distancia);
		}
		else
		{
			Assert.DoesNotContain("&path=", consulta);
			Assert.Equal("", mapa.refProducto.distancia);
		}
	}

	/// <summary>The request line the app sends through the proxy (a listener that never answers).</summary>
	static string Peticion(Action pedir)
	{
		// A listener on a free loopback port stands in as the proxy. The previous proxy is
		// restored and the listener stopped in finally.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		string anterior = WWW.proxy;
		WWW.proxy = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		try
		{
			// Accepting starts before the request is made and is then awaited by running frames,
			// so the app's request can proceed.
			var conexion = l.AcceptTcpClientAsync();
			pedir();
			Entorno.Hasta(() => conexion.IsCompleted);
			// Only the first line is read and unescaped, so '|' and ',' can be matched literally.
			// Disposing the client closes the connection without an answer.
			using (TcpClient c = conexion.Result)
				return Uri.UnescapeDataString(new StreamReader(c.GetStream()).ReadLine());
		}
		finally
		{
			WWW.proxy = anterior;
			l.Stop();
		}
	}

	/// <summary>
	/// One pixel is 2^(21-zoom) units of 360/2^29 degrees. At zoom 15, dx 10 gives
	/// 10·64·360/536870912 ≈ 4.29e-4 degrees. A positive dy lowers the latitude, and moving back by
	/// the same pixels returns to the start within 1e-4.
	/// </summary>
	[Theory]
	[InlineData(64, -320, 21)]
	[InlineData(10, 20, 15)]
	[InlineData(-4, 8, 18)]
	[InlineData(1, 1, 17)]
	public void Pixeles_UnPixelAZoom21Son360Entre2A29GradosIdaYVueltaYElDedoMueveScrollMap(int dx, int dy, int zoom)
	{
		Entorno.Escena();
		Producto2 p = Entorno.Buscar<Producto2>();
		// Calls the private adjustLonByPixels or adjustLatByPixels with value, pixel delta and
		// zoom.
		Func<string, float, int, float> mover = (eje, valor, delta) => (float)typeof(Producto2).GetMethod("adjust" + eje + "ByPixels", Privado).Invoke(p, new object[] { valor, delta, zoom });
		Func<int, double> grados = delta => delta * (double)(1 << (21 - zoom)) * 360 / (1 << 29);
		Assert.Equal(grados(dx), mover("Lon", 0, dx), 1e-9);
		// Latitude goes through float atan/exp near pi/2: about 1e-7 rad of rounding.
		Assert.Equal(-grados(dy), mover("Lat", 0, dy), 1e-5);
		Assert.Equal(-0.37f, mover("Lon", mover("Lon", -0.37f, dx), -dx), 1e-4);
		Assert.Equal(39.47f, mover("Lat", mover("Lat", 39.47f, dy), -dy), 1e-4);

		p.refGoogleMap.zoom = zoom;
		// The drag only moves the map on the product screen's Geo tab. There x receives the
		// latitude change and y the longitude change.
		p.refMainAPlicacion.modoPantalla = estadoPantalla.Producto;
		p.modoProducto = estadoProducto.Geo;
		Entorno.Teclear("touch moved " + dx + " " + dy);
		Assert.Equal(-grados(dy), p.scrollMap.x, 1e-5);
		Assert.Equal(grados(dx), p.scrollMap.y, 1e-9);
	}

	/// <summary>
	/// The cases fit an 800-wide container: 800·0.9/3 = 240 and 800·0.9/7 ≈ 102.857. The sprite
	/// width is whole (102), while the grid cell keeps the fraction. With mantener the item keeps x
	/// 0 at 720. An item already colocado keeps its 200 and leaves the grid unset.
	/// </summary>
	[Theory]
	[InlineData(3, false, false, 240, 20, 240, 3)]
	[InlineData(7, false, false, 102, -48.57, 102.857, 7)]
	[InlineData(1, true, false, 720, 0, 720, 1)]
	[InlineData(3, false, true, 200, 0, 200, 0)]
	public void Item_AnchoDelContenedorPor09EntreSusColumnasDesplazandoElFondo(int columna, bool mantener, bool colocado, int ancho, double x, double celda, int porLinea)
	{
		Entorno.Escena();
		GameObject rejilla = new GameObject("Rejilla", typeof(UIGrid));
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("extraPrefab"));
		cItem item = go.GetComponent<cItem>();
		item.columnaItem = columna;
		item.mantenerPosicion = mantener;
		item.colocado = colocado;
		go.transform.parent = rejilla.transform;
		// Three frames run before the sizes are read.
		for (int i = 0; i < 3; i++) Reproductor.Frame();
		Assert.Equal(ancho, item.fondo.GetComponent<UISprite>().width);
		Assert.Equal(x, item.fondo.localPosition.x, 0.01);
		Assert.Equal(celda, rejilla.GetComponent<UIGrid>().cellWidth, 0.01);
		Assert.Equal(porLinea, rejilla.GetComponent<UIGrid>().maxPerLine);
	}

	/// <summary>
	/// Paging starts at page 2. A drag of ±200 passes the threshold, while 50 and -30 do not. Two
	/// drags in one direction stop at page 3 or page 1, never beyond.
	/// </summary>
	[Theory]
	[InlineData("0 -200", 1)]
	[InlineData("0 50", 2)]
	[InlineData("0 -30", 2)]
	[InlineData("0 200;0 200", 3)]
	[InlineData("0 -200;0 -200", 1)]
	public void Ayuda_ArrastrarMasDelUmbralPasaUnaPaginaEntre1y3YElMuelleVaAElla(string arrastres, int pagina)
	{
		Entorno.Escena();
		Entorno.Teclear("click BtnAyuda");
		cPanelDragable d = Entorno.Buscar<cPanelDragable>();
		SpringPanel muelle = d.GetComponent<SpringPanel>();
		foreach (string a in arrastres.Split(';')) Reproductor.Comando("drag Paginas " + a);
		Assert.Equal(pagina, d.lastIndex);
		Assert.True(muelle.enabled);
		// The spring is enabled and targets the chosen page's local position.
		Assert.Equal(new[] { d.p1, d.p2, d.p3 }[pagina - 1].transform.localPosition, muelle.target);
	}

	/// <summary>
	/// Inside a 1000x600 space, a wide 400x200 texture becomes about 829x414 at x 260. A square
	/// 300x300 keeps its size at x 524.5. Each check allows a tolerance of 1.
	/// </summary>
	[Theory]
	[InlineData(400, 200, 829, 414, 260)]
	[InlineData(300, 300, 300, 300, 524.5)]
	public void Estirar_AnchaLlenaElAnchoYCuadradaSeQuedaCentradasEnElAnchoUtil(int w, int h, int ancho, int alto, double x)
	{
		Entorno.Escena();
		UISprite espacio = new GameObject("Espacio", typeof(UISprite)).GetComponent<UISprite>();
		espacio.width = 1000;
		espacio.height = 600;
		UITexture t = new GameObject("Centro", typeof(UITexture)).GetComponent<UITexture>();
		t.width = w;
		t.height = h;
		t.gameObject.AddComponent<cStrech>().refenciaEspacio = espacio;
		Reproductor.Frame();
		Assert.Equal(ancho, t.width, 1.0);
		Assert.Equal(alto, t.height, 1.0);
		Assert.Equal(x, t.transform.localPosition.x, 1.0);
	}

	[Theory]
	[InlineData(480, 600, ScreenOrientation.Portrait, 0.9375f)]
	[InlineData(800, 480, ScreenOrientation.LandscapeLeft, 0.6f)]
	[InlineData(600, 480, ScreenOrientation.LandscapeLeft, 0.75f)]
	public void FondoDeVideo_MallaConUVsDeLaImagenTexturaDelSdkYCamaraAjustada(int ancho, int alto, ScreenOrientation orientacion, float tamanyo)
	{
		// Screen size and orientation are global, so they are saved first and restored in finally.
		int w0 = Screen.width, h0 = Screen.height;
		ScreenOrientation o0 = Screen.orientation;
		try
		{
			Entorno.Escena();
			// A 640x480 camera image with a position-dependent grey pattern.
			string imagen = Png(640, 480, (x, y) => (x * 7 + y * 3) % 256);
			Screen.width = ancho;
			Screen.height = alto;
			Screen.orientation = orientacion;
			VideoTextureBehaviourSinVideo v = Entorno.Buscar<Producto2>().planoDeCamara.GetComponent<VideoTextureBehaviourSinVideo>();
			MeshFilter mf = v.GetComponent<MeshFilter>();
			// Clearing the mesh and setting size 5 means the values checked below must come from
			// the behaviour itself.
			mf.mesh = null;
			v.m_Camera.orthographicSize = 5;
			Entorno.Teclear("camera " + imagen, "click BtnFoto");
			Entorno.Hasta(() => mf.mesh != null);
			Reproductor.Frame();
			Assert.Equal(v.m_NumDivisions * v.m_NumDivisions, mf.mesh.vertices.Length);
			// The 640x480 image sits in a 1024x512 texture, so the UVs reach 640/1024 = 0.625
			// across and 480/512 = 0.9375 up.
			Assert.Equal(0.625f, mf.mesh.uv.Max(u => u.x));
			Assert.Equal(0.9375f, mf.mesh.uv.Max(u => u.y));
			Texture2D tex = (Texture2D)v.renderer.material.mainTexture;
			Assert.Same(v.GetTexture(), tex);
			Assert.Equal(new[] { 1024, 512 }, new[] { tex.width, tex.height });
			Assert.True(v.m_Camera.orthographic);
			// The orthographic size depends on screen size and orientation, as listed in the
			// cases.
			Assert.Equal(tamanyo, v.m_Camera.orthographicSize, 1e-5);
		}
		finally
		{
			Screen.width = w0;
			Screen.height = h0;
			Screen.orientation = o0;
		}
	}

	/// <summary>
	/// The encoder takes pixels with the bottom row first and must give a JPEG whose first decoded
	/// row is the top. The mean absolute error per channel stays under the bound, which is tighter
	/// at the higher quality.
	/// </summary>
	[Theory]
	[InlineData(32, 24, 25, 0.06)]
	[InlineData(37, 21, 90, 0.03)]
	public void Jpg_ImagenDadaDesdeLaFilaDeAbajoSaleDerechaConPocoError(int w, int h, int calidad, double errorMax)
	{
		// Red grows to the right, green only in the upper half, blue flat.
		Func<int, int, Color> color = (x, fila) => new Color((float)x / (w - 1), fila < h / 2 ? 1 : 0, 0.5f);
		Color[] px = new Color[w * h];
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) px[y * w + x] = color(x, h - 1 - y);
		JPGEncoder e = new JPGEncoder(px, w, h, calidad);
		e.doEncoding();
		StbImageSharp.ImageResult r = StbImageSharp.ImageResult.FromMemory(e.GetBytes(), StbImageSharp.ColorComponents.RedGreenBlue);
		Assert.Equal(new[] { w, h }, new[] { r.Width, r.Height });
		double error = 0;
		for (int fila = 0; fila < h; fila++)
			for (int x = 0; x < w; x++)
			{
				Color c = color(x, fila);
				// The decoded data is RGB from the top row, three bytes per pixel, compared with
				// the same colour function by picture row.
				int i = (fila * w + x) * 3;
				error += Math.Abs(r.Data[i] / 255.0 - c.r) + Math.Abs(r.Data[i + 1] / 255.0 - c.g) + Math.Abs(r.Data[i + 2] / 255.0 - c.b);
			}
		Assert.InRange(error / (w * h * 3), 0, errorMax);
	}

	/// <summary>
	/// Surrounding whitespace is ignored, the closing character must match the opening one ("[}"
	/// fails), and an empty string is not JSON.
	/// </summary>
	[Theory]
	[InlineData("{\"a\":1}", true)]
	[InlineData(" \n [1,2]\t ", true)]
	[InlineData("<?xml version=\"1.0\"?><result/>", false)]
	[InlineData("{\"a\":1", false)]
	[InlineData("[}", false)]
	[InlineData("", false)]
	public void EsJson_SoloSiEmpiezaYAcabaConLlavesOCorchetes(string texto, bool json)
	{
		Assert.Equal(json, Webcam2.IsJson(texto));
	}

	/// <summary>
	/// A file without "premio" in its name is not counted. Counting replaces numPremios (7 becomes
	/// 2) only when prize files exist. The tooltip is the name up to the first dot and the text is
	/// the full path joined with '/'. The asserts follow StartCoroutine with no frame in between.
	/// </summary>
	[Fact]
	public void PremiosAcumulados_SoloCuentanLosFicherosDePremioConSuNombreHastaElPrimerPunto()
	{
		Entorno.Escena();
		Webcam2 w = Entorno.Buscar<Webcam2>();
		Producto2 p = w.refProducto;
		string dir = Application.persistentDataPath;
		File.WriteAllText(Path.Combine(dir, "foto.png"), "x");
		p.numPremios = 7;
		w.StartCoroutine(w.HayPremiosAcumulados());
		Assert.Empty(p.premioArray);
		Assert.Equal(7, p.numPremios);
		Assert.False(p.hayPremiosAcumulados);

		File.WriteAllText(Path.Combine(dir, "premio_1_copa.png"), "x");
		File.WriteAllText(Path.Combine(dir, "premio_2_taza.v2.png"), "x");
		w.StartCoroutine(w.HayPremiosAcumulados());
		Assert.Equal(2, p.numPremios);
		Assert.True(p.hayPremiosAcumulados);
		Assert.Equal(new[] { "premio_1_copa", "premio_2_taza" }, p.premioArray.Select(g => g.tooltip).OrderBy(t => t));
		Assert.Equal(new[] { dir + "/premio_1_copa.png", dir + "/premio_2_taza.v2.png" }, p.premioArray.Select(g => g.text).OrderBy(t => t));

		// The lookups are checked by results only: "copa.png" and "foto.png" count as obtained,
		// and "taza.png" does not.
		Assert.True(w.HaConseguidoEstePremio("copa.png"));
		Assert.True(w.HaConseguidoEstePremio("foto.png"));
		Assert.False(w.HaConseguidoEstePremio("taza.png"));
	}

	/// <summary>
	/// Saving must not create a file whose path, once ".." is resolved, lies outside the data
	/// folder. A missing source file saves nothing.
	/// </summary>
	[Theory]
	[InlineData("premio_1_ok.png", true)]
	[InlineData("../premio_fuera.png", false)]
	[InlineData("a/../../premio_fuera.png", false)]
	[InlineData("premio_1_falta.png", false, false)]
	public void GuardarPremio_RechazaNombresQueSalenDeLaCarpeta(string nombre, bool guardado, bool existe = true)
	{
		Entorno.Escena();
		Webcam2 w = Entorno.Buscar<Webcam2>();
		// GetFullPath resolves the "..", so destino is where an escaping name would land outside
		// the data folder.
		string origen = Path.Combine(Temporal(), "origen.png"), destino = Path.GetFullPath(Path.Combine(Application.persistentDataPath, nombre));
		// A failed download saves nothing.
		if (existe) File.WriteAllText(origen, "premio");
		try
		{
			w.StartCoroutine((IEnumerator)typeof(Webcam2).GetMethod("guardarImagen", Privado).Invoke(w, new object[] { "file://" + origen, nombre }));
			Entorno.Teclear("wait 0.05");
			Assert.Equal(guardado, File.Exists(destino));
		}
		finally { if (!guardado) File.Delete(destino); }
	}
}
