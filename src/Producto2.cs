/*
 * Shows a recognized product's content tabs and routes user selections to the media player, the
 * map, the prize store and the survey upload. Other components write public fields: index
 * selections, flags and arrays. Each frame, Update compares every selection index with a private
 * "central" copy, acts once on a change, and then resets both copies. The mode and camera are
 * coordinated with MainAplicacion2, because geo mode needs the live camera. Map buttons and finger
 * drags change the zoom, type or offset on refGoogleMap, and they reload the map only once
 * mapaCargado is true. Spherical Mercator helpers turn a drag in pixels into a change in latitude
 * or longitude.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Producto2 : MonoBehaviour
{	
	private const float MAX_DIFFERENCE = 10f;
	#region public vars
	public MainAplicacion2 refMainAPlicacion;
	public DownloadandPlay2 refDownloadandPlay;
	public GoogleMap2 refGoogleMap;
	public Webcam2 refWebcam;
	public GeoLocation2 refGeoLocation;
	public cInterfaz refcInterfaz;
	
	// Recursos
	public Texture2D texDescargada;
	public Texture2D texMapa;
	public Texture2D texMapaOriginal;
	public Texture2D texPremioCentral;
	public Texture2D texNula;
	public Texture2D texVideos;
	public Texture2D texExtras;
	public Texture2D texOfertaMin;
	public Texture2D texGeos;
	public Texture2D texGeosColor;
	
	/// <summary>
	/// These static initializers run in text order, and each one after this depends on the one
	/// before it. The offset is a power of two, so it is held exactly in a float.
	/// </summary>
	private static float GOOGLEOFFSET = 268435456f;
	private static float GOOGLEOFFSET_RADIUS = GOOGLEOFFSET / Mathf.PI;
	private static float MATHPI_180 = Mathf.Deg2Rad;
	/// <summary>
	/// Equals offset divided by pi times pi over 180, that is offset/180, so LonToX reduces to
	/// offset*(1+lon/180).
	/// </summary>
	private static float preLonToX1 = GOOGLEOFFSET_RADIUS * MATHPI_180;
	
	// Tipo del producto (num Tipo)
	public string NombreProducto;
	public string CategoriaProducto;
	
	public int numImagenes;
	public int numVideos;
	public int numPois;
	public int numExtras;
	public int numPremios;
	public estadoProducto modoProducto; 

	// imagenes, extras y videos
	public GUIContent[] imageArray;
	public int currentImage;
	/// <summary>
	/// Tracks currentImage but triggers nothing; it is only kept equal to it.
	/// </summary>
	public int currentImageCentral;
	public GUIContent[] videoArray;
	public GUIContent[] extraArray;
	/// <summary>
	/// Together with currentVideo, -1 means no pending request. Update plays the chosen video once
	/// and resets both values to -1.
	/// </summary>
	private int currentVideoCentral = -1;
	public int currentVideo  = -1;
	private int currentExtraCentral = -1;
	public int currentExtra  = -1;
	
	// mapa
	public GUIContent[] mapMarkersArray;
	/// <summary>
	/// A new index here moves the map to that marker, and Update then resets it to -1.
	/// </summary>
	public int currentMarker = -1;
	public int currentMarkerCentral = -1;
	
	// premios
	public GUIContent[] premioArray;
	public int currentPremio;
	/// <summary>
	/// Differs from currentPremio only for the frame after a selection, when Update refreshes the
	/// central prize texture and label.
	/// </summary>
	private int currentPremioCentral;
	
	// encuestas
	public GUIContent[] encuestaArray;
	public int currentPregunta;
	/// <summary>
	/// -1 means no answer yet; any other value is the index of the chosen option for
	/// currentPregunta.
	/// </summary>
	public int currentRespuesta = -1;
	private GUIContent[] botonesArray;
	
	// básicos
	public Vector2 scrollPosition = Vector2.zero;
	public Vector2 scrollMap       = Vector2.zero;
	public string Descripcion = string.Empty;
	public string situacion = string.Empty;
	public string distancia = string.Empty;
	/// <summary>
	/// Holds the last marker index picked and is shown as the POI label in the geo tab.
	/// </summary>
	public int		MarcadorMapa = -1;
	public GUISkin customSkin;
	private Vector2	startPoint = Vector2.zero;
	
	public string telefono = string.Empty;
	
	// Variables de ejecucion
	public bool mapaCargado;
	private float altutaImagenCentral;
	private float altutaGeoCentral;
	/// <summary>
	/// Cycles through 0 and 1 in CambiarTipoMapa and is cast to GoogleMap2.MapType.
	/// </summary>
	private int	tipoMapa;
	/// <summary>
	/// lati and longi are zeroed after each drag step, so each step converts a pixel delta from
	/// zero rather than from an absolute position.
	/// </summary>
	private float lati;
	private float longi;
	private float lastlat;
	private float lastlon;
	private Transform GPSPlane;
	private int touchZoom;
	private string	strRespuestasEncuesta = string.Empty;
	private string	strPregutaEncuesta = string.Empty;
	
	// Boleanos
	public bool hayOferta;
	public bool reproducirVideoAuto;
	public bool hayPremio;
	public bool ofrecePremio;
	public bool hayPremiosAcumulados;
	public bool quiereCanjearPremio;
	public bool hayEncuesta;
	public bool haContestadoEncuesta;
	public bool modoGeo;
	public bool muestraInfo;
	
	public bool hayTelefono;

	
	// Planeas 3D
	public GameObject planoDeCamara;
	public GameObject planoDeGeo;
	public GameObject planoDeCamaraBack;
	
	public UILabel		DescripcionInfo;
	public UILabel		UILabelImagenCentral;
	public UISprite		SpriteImagenCentral;
	public UILabel 		UILabeletiquetaNombre;
	public UITexture	texDescargadaNGUI;
	public UITexture	texImagenCentralNGUI;
	public UITexture	texImagenMapaNGUI;
	public UITexture	texPremioCentralNGUI;
	public UILabel 		UILabelPremioCentral;
	
	// Contenidos de paneles
	public GameObject	ContenidoInfo;
	public GameObject	ContenidoExtras;
	public GameObject	ContenidoVideo;
	public GameObject	ContenidoImagen;
	public GameObject 	ContenidoPremio;
	public GameObject 	ContenidoMarkers;
	public GameObject	ContenidoEncuentas;
	public GameObject	ContenidoRespuestasEncuestas;
	public GameObject	ContenidoMapaCentral;
	public GameObject	ContenidoPremioCentral;
	public GameObject	PanelBajo;
	
	public UILabel 		etiquetaLugar;
	public UILabel 		etiquetaPoi;
	public UILabel 		etiquetaDistancia;
	public GameObject 	ContenedorInfoPoi;
	
	// Contenidos de Botones
	public GameObject	btnOferta;
	public GameObject	btnPremio;
	public GameObject	btnInfo;
	public GameObject	btnEncuesta;
	public GameObject	btnExtras;
	
	public GameObject	PanelRegalo;
	public GameObject	PanelRegaloSigueIntentando;
	public GameObject	PanelCanjearCupon;
	public GameObject	PanelCanjearPregunta;
	public GameObject	Panel;
	public GameObject	btnTelefono;
	
	public GameObject	ContenidoGridBotones;
	
	public UIScrollBar laScrollBar;
		
	public GameObject Spinner;

	#endregion

	// Usar iniciar para inicialización
	void Start ()
	{
		
	}

	// actualizar la aplicación
	void Update ()
	{
		// Only the Producto screen gets per-frame work; on other screens this component is idle.
		switch( refMainAPlicacion.modoPantalla )
		{
			case estadoPantalla.Producto:			
                                            // Forces the panel back to x = 0 every frame, undoing
                                            // any horizontal drift.
                                            if(this.Panel.transform.localPosition.x!=0)
                                            {
                                                this.Panel.transform.localPosition = new Vector3(0,this.Panel.transform.localPosition.y,this.Panel.transform.localPosition.z);
                                            }
                                            // Acts once: the flag is cleared, then a click on the
                                            // info button is simulated, a layout recalculation is
                                            // flagged, and a collider is added to the description
                                            // label.
                                            if( muestraInfo )
                                            {
                                                muestraInfo = false;
                                                btnInfo.SendMessage("OnClick");
                                                refcInterfaz.recalcular = true;
                                                NGUITools.AddWidgetCollider(DescripcionInfo.gameObject);
                                            }
                                            // Controlar boton de la oferta
                                            if( hayOferta ) btnOferta.SetActive(true);
                                            else btnOferta.SetActive(false);
                                            
                                            if( hayTelefono ) btnTelefono.SetActive(true);
                                            else btnTelefono.SetActive(false);
                                            
                                            // With no stored prizes, the prize button is hidden
                                            // whatever set hayPremiosAcumulados.
                                            if( numPremios == 0 ) hayPremiosAcumulados = false;
                                            // Controlar boton de lo premio
                                            if( hayPremiosAcumulados ) btnPremio.SetActive(true);
                                            else btnPremio.SetActive(false);
                                            
                                            // Only shows these panels; they are hidden again by
                                            // HaEncontradoRegalo and NoHaEncontradoRegalo.
                                            if( hayPremio ) PanelRegalo.SetActive(true);
                                            else if( ofrecePremio ) PanelRegaloSigueIntentando.SetActive(true);
                                            
                                            // mostrar o no opciones de canejar premio
                                            if( !quiereCanjearPremio ) 
                                            {
                                                PanelCanjearCupon.SetActive(true);
                                                PanelCanjearPregunta.SetActive(false);
                                            }
                                            else
                                            {
                                                PanelCanjearCupon.SetActive(false);
                                                PanelCanjearPregunta.SetActive(true);
                                            }
                                            
                                            
                                            // Evitar problemas al generar estuaciones raras
                                            if( modoProducto == estadoProducto.Premio && !hayPremiosAcumulados )
                                            {
                                                // If the prize tab is selected while no prizes are
                                                // stored, both prize panels are hidden and the view
                                                // falls back to the information tab through a
                                                // simulated click.
                                                ContenidoPremioCentral.SetActive(false);
                                                ContenidoPremio.SetActive(false);
                                                btnInfo.SendMessage("OnClick");
                                            }
                                    
                                            // Controlar boton de la encuesta
                                            if( hayEncuesta )btnEncuesta.SetActive(true);
                                            else btnEncuesta.SetActive(false);

                                            // Controlar cambios de posicion de imagen central
                                            if( currentImage != currentImageCentral )
                                            {
                                                currentImageCentral = currentImage;
                                            }
                                            
                                            // Controlar cambios de premio central
                                            if( currentPremio != currentPremioCentral )
                                            {
                                                // Indexes premioArray directly, so currentPremio
                                                // must be within the current array's bounds.
                                                currentPremioCentral = currentPremio;
                                                texPremioCentralNGUI.mainTexture = premioArray[currentPremio].image;
                                                UILabelPremioCentral.text = premioArray[currentPremio].tooltip;
                                            }

                                            // Mirar si un boton ha sido pulsado y abrir el recurso
                                            if( currentVideo != currentVideoCentral )
                                            {
                                                // The -1 sentinel makes any selection index 0 or
                                                // above a one-shot play request; the reset that
                                                // follows stops it from firing again.
                                                StartCoroutine( refDownloadandPlay.PlayVideo(videoArray[currentVideo].tooltip) );
                                                currentVideo = -1;
                                                currentVideoCentral = currentVideo;
                                            }

                                            if( currentExtra != currentExtraCentral )
                                            {
                                                // Only tooltips that contain "://" are opened as
                                                // URLs; other extras are consumed without any
                                                // action.
                                                if( extraArray[currentExtra].tooltip.Contains("://") ) Application.OpenURL(extraArray[currentExtra].tooltip);
                                                currentExtra = -1;
                                                currentExtraCentral = currentExtra;
                                            }
                                            
                                            if( currentMarker != currentMarkerCentral )
                                            {
                                                // Centers the map on the chosen marker and takes the
                                                // place text from its tooltip. The map is reloaded
                                                // only outside geo mode and only once a map has
                                                // loaded.
                                                refGoogleMap.poiToCenter = currentMarker;
                                                situacion = mapMarkersArray[currentMarker].tooltip;
                                                MarcadorMapa = currentMarker;
                                                scrollMap = Vector2.zero;
                                                if( !modoGeo && mapaCargado )refGoogleMap.cargarMapa();
                                                currentMarker = -1;
                                                currentMarkerCentral = currentMarker;
                                            }

                                            // cuando hay abricion auto
                                            if( reproducirVideoAuto )
                                            {
                                                // Auto-play always uses the first video, so
                                                // videoArray must not be empty when this flag is
                                                // set.
                                                StartCoroutine( refDownloadandPlay.PlayVideo(videoArray[0].tooltip) );
                                                reproducirVideoAuto = false;
                                            }

                                            // The question child is hidden and its "Etiqueta" text
                                            // read, and the pair is appended with a 1-based number
                                            // and value. Example: answering option index 2 on
                                            // question 0 restarts the string and gives
                                            // "&Encuesta1=<label>&Valor1=3".
                                            if( currentRespuesta != -1 )
                                            {
                                                ContenidoRespuestasEncuestas.transform.GetChild(currentPregunta).gameObject.SetActive(false);
                                                strPregutaEncuesta = ContenidoRespuestasEncuestas.transform.GetChild(currentPregunta).FindChild("Etiqueta").GetComponent<UILabel>().text;
                                                if( currentPregunta == 0 ) strRespuestasEncuesta = string.Empty;
                                                currentPregunta++;
                                                strRespuestasEncuesta += "&Encuesta" + currentPregunta + "=" + strPregutaEncuesta + "&Valor"+ currentPregunta + "=" + (currentRespuesta+1);
                                                
                                                currentRespuesta = -1;
                                                // The next question is shown while more remain.
                                                // After the last one, the survey is closed, the
                                                // answers are uploaded with the current image id,
                                                // and the view returns to the information tab.
                                                if( currentPregunta < encuestaArray.Length  )ContenidoRespuestasEncuestas.transform.GetChild(currentPregunta).gameObject.SetActive(true);
                                                else
                                                {
                                                    hayEncuesta = false;
                                                    modoProducto = estadoProducto.Informacion;
                                                    StartCoroutine(refWebcam.metodoSubirEncuentas(refWebcam.idImagen,strRespuestasEncuesta));
                                                    btnInfo.SendMessage("OnClick");
                                                }
                                                print("strRespuestasEncuesta: " + strRespuestasEncuesta);
                                                
                                            }
                                            
											// In geo mode the map and lower panel are hidden and
											// the live camera image is copied to the geo plane;
											// otherwise the map is shown and the camera is
											// stopped.
											if( modoProducto == estadoProducto.Geo)
											{
                                                etiquetaLugar.text = situacion;
                                                etiquetaPoi.text = MarcadorMapa.ToString();
                                                etiquetaDistancia.text = distancia;
                                                if( modoGeo )
                                                {
                                                    ContenidoMapaCentral.SetActive(false);
                                                    PanelBajo.SetActive(false);
                                                    refMainAPlicacion.MiembroSearch.SetActive(false);
                                                    if( !refMainAPlicacion.camaraActiva ) refMainAPlicacion.activarCamara();
                                                    planoDeGeo.renderer.material.mainTexture = planoDeCamara.renderer.material.mainTexture;
                                                }
                                                else
                                                {
                                                    ContenidoMapaCentral.SetActive(true);
                                                    PanelBajo.SetActive(true);
                                                    refMainAPlicacion.MiembroSearch.SetActive(true);
                                                    if( refMainAPlicacion.camaraActiva ) refMainAPlicacion.desactivarCamara();
                                                }

												// POI details are shown only when refGoogleMap has a
												// POI selected.
												if (refGoogleMap.poiToCenter > -1 ) ContenedorInfoPoi.SetActive(true);
												else ContenedorInfoPoi.SetActive(false);	
											}
											else
											{
                                                // Leaving the geo tab always drops geo mode, which
                                                // lets MainAplicacion2 stop the camera.
                                                modoGeo = false;
                                                PanelBajo.SetActive(true);
											}

										    //Track a single touch as a direction control.
                                            if (Input.touchCount == 1) 
                                            {
                                                // Only single-finger gestures are handled; two or
                                                // more touches are ignored here.
                                                Touch t = Input.touches[0];
                                                
                                                switch( modoProducto )
                                                {
                                                
                                                    // Mirar el desplazamiento en los mapas
                                                    case estadoProducto.Geo:
                                                                                // Handle finger touch
                                                                                if (t.phase == TouchPhase.Moved)
                                                                                {
                                                                                    // The drag is converted from pixels to degrees
                                                                                    // starting at zero, because lati and longi are reset
                                                                                    // after each step. Example: at zoom 21 a 10-pixel
                                                                                    // move adds 10 units and gives about
                                                                                    // 10*180/268435456 degrees of longitude.
                                                                                    int deltaPositionX = System.Convert.ToInt32(t.deltaPosition.x);
                                                                                    int deltaPositionY = System.Convert.ToInt32(t.deltaPosition.y);
                                                                                        //Mover con el dedo el mapa
                                                                                        longi = adjustLonByPixels(longi,deltaPositionX,refGoogleMap.zoom);
                                                                                        lati = adjustLatByPixels(lati,deltaPositionY,refGoogleMap.zoom);
                                                                                        // The degree offsets build up in scrollMap, with
                                                                                        // longitude added to y and latitude to x, until a
                                                                                        // marker change or dondeEstoy sets scrollMap back to
                                                                                        // zero.
                                                                                        scrollMap.y += longi;
                                                                                        scrollMap.x += lati;
                                                                                        lastlon = longi;
                                                                                        lastlat = lati;
                                                                                        longi = 0f;
                                                                                        lati = 0f;
                                                                            }
	                                                                        
                                                                                    // The map is reloaded once when the finger lifts,
                                                                                    // not on every move.
                                                                                    if (t.phase == TouchPhase.Ended && !modoGeo && mapaCargado )
                                                                                    {
                                                                                                if( mapaCargado )refGoogleMap.cargarMapa();
                                                                                    }
                                                                    break;
                                                    case estadoProducto.Videos:
                                                    case estadoProducto.Extras:
                                                    case estadoProducto.Premio:
                                                                                if (t.phase == TouchPhase.Moved)
                                                                                {
                                                                                // Scrolling happens only when the content is larger
                                                                                // than the view (bar size under 0.9); a 100-pixel
                                                                                // upward drag adds 0.5 to the bar value.
                                                                                if( laScrollBar.barSize < 0.9f )
                                                                                    {
                                                                                        laScrollBar.value += (t.deltaPosition.y/200);
                                                                                    }
                                                                                }
                                                                               break;
                                                }
                                            }
                                            break;
		}
	}
	
	#region proceso del mapa
		// Método de evento para aumentar el zoom al mapa
		public void mapaZoomIn()
		{
			// Each map control leaves geo mode and removes spawned POI objects before it changes
			// the map request.
			modoGeo = false;
			if( refGeoLocation.poisCreados ) refGeoLocation.destruyePrefabdePois();
			refGoogleMap.zoom += 1;
			if( mapaCargado )refGoogleMap.cargarMapa();
			print("mapaZoomIn");
		}
		
		// Método de evento para disminuir el zoom al mapa
		public void mapaZoomOut()
		{
			// Nothing here clamps the zoom, so repeated taps keep lowering the value passed to the
			// map and to the pixel shift.
			modoGeo = false;
			if( refGeoLocation.poisCreados ) refGeoLocation.destruyePrefabdePois();
			refGoogleMap.zoom -= 1;
			if( mapaCargado )refGoogleMap.cargarMapa();
		}
		
		/// <summary>
		/// Clears the centered POI and the drag offset, so the reloaded map is built without a
		/// marker target or offset.
		/// </summary>
		public void dondeEstoy()
		{
			modoGeo = false;
			if( refGeoLocation.poisCreados ) refGeoLocation.destruyePrefabdePois();
			refGoogleMap.poiToCenter = -1;
			scrollMap = Vector2.zero;
			if( mapaCargado )refGoogleMap.cargarMapa();
		}
		
		/// <summary>
		/// Alternates between map types 0 and 1 on each call: 0 goes to 1, and 1 goes back to 0.
		/// </summary>
		public void CambiarTipoMapa()
		{
			modoGeo = false;
			if( refGeoLocation.poisCreados ) refGeoLocation.destruyePrefabdePois();
			
			if( tipoMapa <1 ) tipoMapa ++;
			else tipoMapa = 0;
			refGoogleMap.mapType = (GoogleMap2.MapType)tipoMapa;
			if( mapaCargado )refGoogleMap.cargarMapa();
		}
	#endregion
	
	#region  GPS
	/// <summary>
	/// With a POI selected, each call flips geo mode and creates or destroys the POI objects
	/// depending on whether they exist. Without one, a localized prompt is shown in place of the
	/// place text.
	/// </summary>
	public void guiame()
	{
		if (refGoogleMap.poiToCenter > -1 )
		{
			modoGeo = !modoGeo;
			ContenedorInfoPoi.SetActive(true);
			if( !refGeoLocation.poisCreados ) refGeoLocation.creaPrefabdePois();
			else refGeoLocation.destruyePrefabdePois();	
		}
		else
		{
			situacion = Localization.Localize("strPoiSelect");
			ContenedorInfoPoi.SetActive(false);
		}
		
	}
	#endregion
	
	#region metodos para premios
	/// <summary>
	/// Closes the prize popup, empties the prize list and its UI children, and then asks refWebcam
	/// to check again for stored prizes.
	/// </summary>
	public void HaEncontradoRegalo()
	{
		modoGeo = false;
		hayPremio = false;
		ofrecePremio = false;
        PanelRegalo.SetActive(false);
		premioArray = new GUIContent[0];
		numPremios = 0;
		
		ContenidoGridBotones.GetComponent<UIGrid>().repositionNow = true;
		
		// Destroying children while looping over them works because Unity defers Destroy until the
		// end of the frame.
		foreach ( Transform refPremio in ContenidoPremio.transform)
		{
			Destroy(refPremio.gameObject);
		}
		
		StartCoroutine (refWebcam.HayPremiosAcumulados());
	}
	
	public void NoHaEncontradoRegalo()
	{
		modoGeo = false;
		ofrecePremio = false;
		PanelRegaloSigueIntentando.SetActive(false);
	}
	
	public void preguntacanjearRegalo()
	{
		quiereCanjearPremio = true;
	}
	
	/// <summary>
	/// The selected prize's text holds a file path; deleting that file redeems the prize before the
	/// list is rebuilt.
	/// </summary>
	public void quiereCanjearRegalo()
	{
		File.Delete(premioArray[currentPremioCentral].text);
		
		premioArray = new GUIContent[0];
		numPremios = 0;
		
		foreach ( Transform refPremio in ContenidoPremio.transform)
		{
			Destroy(refPremio.gameObject);
		}
		
		StartCoroutine (refWebcam.HayPremiosAcumulados());
		
		quiereCanjearPremio = false;
		// Both indices are set to 0 together, so Update does not read premioArray while it is
		// still empty.
		currentPremioCentral = 0; currentPremio = 0;
	}
	
	public void noQuiereCanjearRegalo()
	{
		quiereCanjearPremio = false;
		
	}
	#endregion
	

	/// <summary>
	/// Waits briefly after handing the URL to the system.
	/// </summary>
	IEnumerator abrirUrl(string url)
	{
		Application.OpenURL(url);
		yield return new WaitForSeconds(0.2f);
	}
	
	/// <summary>
	/// Finishes only in a frame where mapaCargado is true, checking once per frame.
	/// </summary>
	IEnumerator abrirMapa()
	{
		while(!mapaCargado)
		{
			yield return null;
		}
	}
	#region proceso del mapa

		/// <summary>
		/// Spherical Mercator latitude in offset units: latitude 0 gives exactly the offset, and Y
		/// gets smaller as latitude grows.
		/// </summary>
		private double LatToY(float lat)
		{
			return System.Math.Round(GOOGLEOFFSET - GOOGLEOFFSET_RADIUS * System.Math.Log((1f + Mathf.Sin(lat * MATHPI_180)) / (1f - Mathf.Sin(lat * MATHPI_180))) / 2f);
		}
		
		private double LonToX(float lon)
		{
			return System.Math.Round((double)GOOGLEOFFSET + preLonToX1 * lon);
		}

		/// <summary>
		/// The inverse of LonToX: (x - offset) * 180 / offset degrees, so x = offset gives
		/// longitude 0.
		/// </summary>
		private float XToLon(double x)
		{
			return (float)((System.Math.Round(x) - GOOGLEOFFSET) / GOOGLEOFFSET_RADIUS * 180f / 3.14159265f);
		}

		/// <summary>
		/// The inverse of LatToY, where 1.57079637 is pi/2: y = offset gives exp(0) = 1 and atan(1)
		/// = pi/4, and so latitude 0.
		/// </summary>
		private float YToLat(double y)
		{
			return (float)((1.57079637f - 2f * System.Math.Atan(System.Math.Exp((System.Math.Round(y) - GOOGLEOFFSET) / GOOGLEOFFSET_RADIUS))) * 180f / 3.14159265f);
		}
		
		/// <summary>
		/// Scales the pixel delta by 2^(21 - zoom); for example, 3 pixels at zoom 15 becomes 3
		/// &lt;&lt; 6 = 192 units before converting back.
		/// </summary>
		private float adjustLonByPixels(float lon, int delta, int zoom)
		{
			return XToLon(LonToX(lon) + (float) (delta << (21 - zoom)));
		}
		
		/// <summary>
		/// Uses the same scaling on the Mercator Y axis, so a fixed pixel drag changes latitude by
		/// less the farther the position is from the equator.
		/// </summary>
		private float adjustLatByPixels(float lat, int delta, int zoom)
		{
			return YToLat(LatToY(lat) + (float) (delta << (21 - zoom)));
		}
		
	#endregion
}
