/*
 * Drives the app's top-level screen state machine. Start marks the camera as on, opens on the
 * Splash screen and starts the location service if the user has enabled it. Each frame, Update
 * first handles the Escape and Home keys, then switches the main sections on and off to match
 * modoPantalla. Entering Foto clears the product fields on refProducto. Entering Producto stops
 * the camera unless the product is in geo mode. activarCamara and desactivarCamara keep
 * camaraActiva in step with CameraDevice, and Producto2 calls them too.
 */
using UnityEngine;

public class MainAplicacion2 : MonoBehaviour
{
	#region public vars
	public Producto2 refProducto;
	public Webcam2 refWebcam;
	public TakePicture2 refTakePicture;
	
	// MIEMBROS PRINCIPALES (OBJETOS DE APLICACIÓN)
	public GameObject MiembroSearch;
	public GameObject MiembroSplash;
	public GameObject MiembroProducto;
	public GameObject MiembroGeo;
	
	public GameObject PanelContenido;
	public GameObject PanelFoto;

	
	/// <summary>
	/// Other components only need to change this value; Update re-applies the matching panel
	/// visibility every frame.
	/// </summary>
	public estadoPantalla modoPantalla;
	/// <summary>
	/// Set to true in Start without calling activarCamara, so it assumes the camera device is
	/// already running at launch.
	/// </summary>
	public bool	camaraActiva;
	public bool	modoAyuda;
	/// <summary>
	/// Only read in the Splash state, where it decides whether MiembroSearch stays visible behind
	/// the splash.
	/// </summary>
	public bool arrancaVideoPrimeraVez;
	
	public string	webServiceImageUrl = "http://visualsearch.vendor.example:8081/ServicioSMKPost.asmx";
	public string	webServiceDatosUrl = "http://visualsearch.vendor.example/";
	#endregion

	private void Start()
	{		
		camaraActiva  = true;
		modoPantalla  = estadoPantalla.Splash;
		
		if( Input.location.isEnabledByUser)                // GPS ON
		{
			// Start is requested only from the Stopped state, so a service that is already
			// initializing or running is left alone.
			if(Input.location.status == LocationServiceStatus.Stopped)
			{
				Input.location.Start();
			}
			Debug.Log("Location Stating...");
	    }
	}


	// actualizar la aplicación
	private void Update ()
	{
		// estudio de botones hardware
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape means back: in Producto it goes to the interface's atras handler, in Foto it
			// returns to Splash, and in Splash it ends the analytics session and quits.
			if( modoPantalla == estadoPantalla.Producto )
			{
				refWebcam.refcInterfaz.atras();
			}
			else if ( modoPantalla == estadoPantalla.Foto )
			{
				MiembroSplash.SetActive(true);
				modoPantalla = estadoPantalla.Splash;
			}
			else if( modoPantalla == estadoPantalla.Splash )
			{
				MiembroSplash.SetActive(true);
				EasyAnalytics.Instance.setStartSession(false);
				Application.Quit();
			}
		}
		
		if( Input.GetKeyDown(KeyCode.Home)  )
		{
			refWebcam.PauseCamera();
			Application.Quit();
		}
				
		switch( modoPantalla )
		{
				case estadoPantalla.Splash:
						    MiembroSplash.SetActive(true);	
							if( arrancaVideoPrimeraVez ){
								MiembroSearch.SetActive(true);
							}else{
								MiembroSearch.SetActive(false);
							}
							PanelFoto.SetActive(false);
							MiembroProducto.SetActive(false);
							MiembroGeo.SetActive(false);
							PanelContenido.SetActive(false);
						
							break;
						
				case estadoPantalla.Foto:
							// Coming back from a product screen restarts the camera if Producto
							// turned it off.
							if( !camaraActiva ) activarCamara();
						
							MiembroSplash.SetActive(false);
							MiembroSearch.SetActive(true);
							PanelFoto.SetActive(true);
							MiembroProducto.SetActive(false);
							MiembroGeo.SetActive(false);
							PanelContenido.SetActive(false);
						
							// Clears the previous result's map, offer, prize, place and geo state,
							// so the next recognized product starts from defaults.
							refProducto.mapaCargado = false;
							refProducto.hayOferta = false;
							refProducto.hayPremio = false;
							refProducto.situacion = string.Empty;
							refProducto.distancia = string.Empty;
							refProducto.modoGeo = false;
							
							break;
        
				case estadoPantalla.Producto:
							// In geo mode the camera stays on, because Producto2 copies the camera
							// plane's texture onto the geo plane.
							if( camaraActiva && !refProducto.modoGeo )desactivarCamara();
							MiembroProducto.SetActive(true);
							MiembroSearch.SetActive(false);
							PanelFoto.SetActive(false);
							PanelContenido.SetActive(true);
						
							if( refProducto.modoGeo && refProducto.modoProducto == estadoProducto.Geo){
								MiembroGeo.SetActive(true);
								
							}else{
								MiembroGeo.SetActive(false);
							}
							
							break;
        };
	}
	
	//Called when the player pauses the game and when it continues:
	void OnApplicationPause(bool pauseStatus)
	{
		MonoBehaviour.print("VSearch Paused... ");
	}
	
	//Called when window looses focuse or regains it again:
	void OnApplicationFocus(bool focusStatus)
	{
		MonoBehaviour.print("VSearch Fous... ");
	}
	
	#region this Singleton methods

	/// <summary>
	/// Metodo para activar la camara
	/// </summary>
	public void activarCamara()
	{
		CameraDevice.Instance.Start();
		camaraActiva = true;
	}
	
	/// <summary>
	/// Metodo para desactivar la camara
	/// </summary>
	public void desactivarCamara()
	{
		CameraDevice.Instance.Stop();
		camaraActiva = false;
	}
	#endregion
}
