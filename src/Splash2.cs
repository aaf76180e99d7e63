/*
 * Drives the splash screen: Start marks the shared MainAplicacion2 as showing the splash screen,
 * picks the localization language, starts analytics and launches an endless internet check. Every
 * frame, Update reads the location service state and the hayInternet flag, which the check
 * coroutines write, to show or hide the connection and GPS notices. The public button handlers
 * change the shared modoPantalla and modoAyuda values, toggle the help panel, load sample markers
 * through the webcam and take-picture components, or play a tutorial movie chosen by system
 * language.
 */
using UnityEngine;
using System.Collections;

public class Splash2 : MonoBehaviour {
	
	/// <summary>
	/// Shared application state that every handler below writes to, so it must be assigned before
	/// Start runs.
	/// </summary>
	public MainAplicacion2 refMainAPlicacion;

	private string estadoGps;
	
	public GameObject ContenidoConexion;
	public GameObject ContenidoGPS;
	
	public UILabel LabelGPS;
	
	public GameObject PanelAyuda;
	public GameObject ContenidoSplash;
	
	public GameObject BtnVolver;

	/// <summary>
	/// Starts false, so the connection notice shows until the first request succeeds; CheckInternet
	/// and PingGoogle write it and Update reads it every frame.
	/// </summary>
	public bool hayInternet = false;
	
	private bool usingSensor = false;
	
	/// <summary>
	/// Countdown for the ping wait loop; PingGoogle resets it to 500 on each call and sets it to 0
	/// when the ping reports -1.
	/// </summary>
	private int pingtry = 500;
	
	// Use this for initialization
	void Start () {
	
		refMainAPlicacion.modoPantalla = estadoPantalla.Splash;
		
		// Only English, Spanish and Portuguese are passed through by their enum name; any other
		// language falls back to "English", so French gives English.
		switch(Application.systemLanguage)
		{
			//Inglés
			case SystemLanguage.English:
			    Localization.instance.currentLanguage = Application.systemLanguage.ToString();
			break;
			
			//Español
			case SystemLanguage.Spanish:
			    Localization.instance.currentLanguage = Application.systemLanguage.ToString();
			break;
			
			//Portugués
			case SystemLanguage.Portuguese:
			    Localization.instance.currentLanguage = Application.systemLanguage.ToString();
			break;
			
			default:
			    Localization.instance.currentLanguage = "English";
			break;	
			
		}	
		
		EasyAnalytics.Instance.trackerWithTrackingId("UA-XXXXXXXX-X");
		EasyAnalytics.Instance.setStartSession(true);
		
		// True only when the user has allowed location and the service is already running; Update
		// recomputes it every frame.
		usingSensor = Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running;
		
		// This loop lives as long as this object and starts a new request on each pass.
		StartCoroutine(RetryCheckInternet());
		
	}
	
	private void Update()
	{
		usingSensor = Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running;
		
		// The label depends only on permission; once the service is running, ContenidoGPS is
		// hidden anyway, so the activating text only shows while it starts.
		if(Input.location.isEnabledByUser)
		{
			LabelGPS.text = Localization.Localize("activandoGps");
		}
		else
		{
			LabelGPS.text = Localization.Localize("activeGps");
		}
		
		if(hayInternet)
		{
			ContenidoConexion.SetActive(false);
		}
		else
		{
			ContenidoConexion.SetActive(true);
		}
		
		if(usingSensor)
		{		
			ContenidoGPS.SetActive(false);	
		}
		else
		{
			ContenidoGPS.SetActive(true);
		}

	}
	
	IEnumerator PingGoogle() {
    	
		print("PingGoogle");
		
		pingtry = 500;
		
        Ping googPing = new Ping("8.8.8.8");

        // Polls until the ping is done, the 500 tries run out, or a time arrives.
        while (!googPing.isDone && pingtry>0 && googPing.time<0) {
            pingtry--;
            yield return 0.1f;
        }

        Debug.Log("ping time: " + googPing.time);

        // Only a positive time marks the network reachable; this method never sets hayInternet
        // back to false.
        if (googPing.time > 0) {
            hayInternet = true;
        }
		
		if(googPing.time == -1)
		{
			pingtry = 0;
		}
    }
	
	IEnumerator CheckInternet(){
		
			// Any response without an error counts as connected; the body is ignored.
			string b_url = "http://www.google-analytics.com/__utm.gif";
	
			WWW internet = new WWW(b_url);
			
			yield return internet;
			
			if(internet.error != null)
			{
				hayInternet = false;
				Debug.Log(internet.error);
			}
			else
			{
				hayInternet = true;
			}
			
			internet = null;
		
	}
	
	IEnumerator RetryCheckInternet() {
		
		while(true)
		{
			StartCoroutine(CheckInternet());
			// StartCoroutine returns at once, so a new check starts every 20 seconds whether or
			// not the last one has finished, and each result overwrites hayInternet.
			yield return new WaitForSeconds(20);
		}

	}
	
	//--------------------
	//Funciones
	//--------------------
	
	//Botón modo foto
	public void modoFoto()
	{
		refMainAPlicacion.modoAyuda = false;
		refMainAPlicacion.modoPantalla = estadoPantalla.Foto;
		// Leaving the splash for photo mode frees unused assets and forces a garbage collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	//Volver al splash
	public void modoSplash()
	{
		refMainAPlicacion.modoAyuda = false;
		refMainAPlicacion.modoPantalla = estadoPantalla.Splash;
	}
	
	//Abrir página de catálogos
	public void abrirCatalogo()
	{
		Application.OpenURL(refMainAPlicacion.webServiceDatosUrl);	
	}
	
	//Mostrar panel de ayuda
	public void mostrarAyuda()
	{
		ContenidoSplash.SetActive(false);
		PanelAyuda.SetActive(true);
		refMainAPlicacion.modoAyuda = true;
		// mostrarEjemplo1 and mostrarEjemplo2 clear this flag again.
		refMainAPlicacion.arrancaVideoPrimeraVez = true;
	}
	
	//Ocultar panel de ayuda
	public void ocultarAyuda()
	{
		ContenidoSplash.SetActive(true);
		PanelAyuda.SetActive(false);
		refMainAPlicacion.modoAyuda = false;
	}
	
	public void mostrarEjemplo1()
	{
		// Shows the spinner and clears product state through iniciaEstado before fetching data for
		// marker "379" via the webcam coroutine, which runs on this object.
		refMainAPlicacion.refProducto.Spinner.SetActive(true);
		
		refMainAPlicacion.arrancaVideoPrimeraVez = false;
		
	 	refMainAPlicacion.refTakePicture.iniciaEstado();

        StartCoroutine(refMainAPlicacion.refWebcam.metodoObtenerDatosMarcador("379"));
	}
	
	public void mostrarEjemplo2()
	{
		refMainAPlicacion.refProducto.Spinner.SetActive(true);
		
		refMainAPlicacion.arrancaVideoPrimeraVez = false;
		
		refMainAPlicacion.refTakePicture.iniciaEstado();
			
		StartCoroutine(refMainAPlicacion.refWebcam.metodoObtenerDatosMarcador("357"));
	}
	
	public void mostrarVideoEjemplo()
	{
		
		// Spanish gets its own movie; every other language gets the English one.
		switch(Application.systemLanguage)
		{
			//Español
			case SystemLanguage.Spanish:
			    Handheld.PlayFullScreenMovie("videotuto.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
			break;
			
			default:
			    Handheld.PlayFullScreenMovie("videotuto_eng.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
			break;	
			
		}	
		
	}
	
	public void mostrarVideoEjemplo2()
	{
		
		switch(Application.systemLanguage)
		{
			//Español
			case SystemLanguage.Spanish:
			    Handheld.PlayFullScreenMovie("conocejalnevan.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
			break;
			
			default:
			    Handheld.PlayFullScreenMovie("conocejalnevan_eng.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
			break;	
			
		}	
		
	}
	
}
