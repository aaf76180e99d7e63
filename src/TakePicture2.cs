/*
 * Captures the AR camera view for upload and resets product and map state between searches. Start
 * registers this object with the QCARBehaviour for tracker events. On the first
 * OnTrackablesUpdated it sets the camera frame format and continuous autofocus once, guarded by
 * m_RegisteredFormat. TakeScreenshot copies the texCam render texture into a Texture2D and hands
 * it to the webcam component's upload coroutine. HacerFoto runs that capture, updates the status
 * label, then calls iniciaEstado, which empties every product array, counter, map marker and path
 * and display field so the next result starts clean. Splash2 also calls iniciaEstado before
 * loading sample markers.
 */
using UnityEngine;

/// <summary>
/// Add the ability to capture snapshots
/// of the video feed from the camera.
/// Attach to AR Camera of QCAR prefab.
/// </summary>
public class TakePicture2 : MonoBehaviour, ITrackerEventHandler
{
	
	/// <summary>
	/// Public, so setting it back to false makes the next tracker update apply the frame format and
	/// focus mode again.
	/// </summary>
	public bool m_RegisteredFormat = false;
	
	public Webcam2 refWebcam;
	
	public MainAplicacion2 refMainAPlicacion;
	
	public Producto2 refProducto;
	
	public GoogleMap2 refGoogleMap;
	
	public RenderTexture texCam;
	
	private bool m_LogInfo = false; 
    private Image.PIXEL_FORMAT m_PixelFormat = Image.PIXEL_FORMAT.RGB888; // format can be RGB565 or RGB888
	
	
	void Start()
    {
		// Register the tracker event handler (see below)
		QCARBehaviour mQcarBehaviour = (QCARBehaviour) FindObjectOfType(typeof(QCARBehaviour));
		
        // Without a QCARBehaviour the handler is never registered, so OnTrackablesUpdated never
        // runs and the frame format is never set.
        if (mQcarBehaviour)
        {
			mQcarBehaviour.RegisterTrackerEventHandler(this);
        }
    }
	
	
	void Awake()
	{
	}
	
	#region ITrackerEventHandler implementation
    public void OnInitialized()
    {
    }
	
	public void OnTrackablesUpdated()
	{
		if (!m_RegisteredFormat)
		{
			CameraDevice.Instance.SetFrameFormat(m_PixelFormat, true);
			CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
			m_RegisteredFormat = true;
		}
		
        // Log the camera image info once
        if (m_LogInfo)
        {
            CameraDevice cam = CameraDevice.Instance;
            // Retried on each update until the camera image exists; m_LogInfo is then cleared, so
            // the info is logged once.
            Image image = cam.GetCameraImage(m_PixelFormat);
            if (image == null)
            {
                Debug.Log(m_PixelFormat + " image is not available yet");
            }
            else
            {
                string imageInfo = m_PixelFormat + " image: \n";
                imageInfo += "  size: " + image.Width + "x" + image.Height + "\n";
                imageInfo += "  bufferSize: " + image.BufferWidth + "x" + image.BufferHeight + "\n";
                imageInfo += "  stride: " + image.Stride;
                Debug.Log(imageInfo);
                m_LogInfo = false;
            }
        }
	}
	#endregion	
	
	private void TakeScreenshot()
	{
	    // ReadPixels reads from the active render texture, so texCam must be made active before
	    // the copy.
	    RenderTexture.active = texCam;
			// Same size as texCam, RGB24, no mipmaps.
			Texture2D image = new Texture2D(texCam.width, texCam.height, TextureFormat.RGB24, false);
			image.ReadPixels(new Rect(0, 0, texCam.width, texCam.height), 0, 0);
			// Apply uploads the read pixels before the texture is handed to the upload coroutine.
			image.Apply();
			
			StartCoroutine(refWebcam.uploadJpg(image));
	}
	
	//--------------------
	//Funciones
	//--------------------
	
	//Botón Hacer foto
	private void HacerFoto()
	{	
		print("foto");
		refWebcam.estadoBuscadoImagen = true;
		
		TakeScreenshot();	
		
        refWebcam.UILabeltextoBarra.text = Localization.Localize("strtextoBarraBuscando");
		
		// The upload runs asynchronously, so state is cleared while the search is still pending.
		iniciaEstado();
	}
	
	public void iniciaEstado()
	{
		// Empty arrays rather than null, so readers see zero items.
		refProducto.imageArray = new GUIContent[0];
		refProducto.videoArray = new GUIContent[0];
		refProducto.mapMarkersArray = new GUIContent[0];
		refProducto.extraArray = new GUIContent[0];
		refProducto.premioArray = new GUIContent[0];
		refProducto.encuestaArray = new GUIContent[0];

		refProducto.numImagenes = 0;
		refProducto.numExtras = 0;
		refProducto.numPois = 0;
		refProducto.numVideos = 0;
		refProducto.numPremios = 0;
		refProducto.mapaCargado = false;
		refProducto.hayEncuesta = false;
		refProducto.MarcadorMapa = -1;
		// Restores the original map image over any map loaded for the previous product.
		refProducto.texMapa = refProducto.texMapaOriginal;
		refGoogleMap.poiToCenter = -1;
		refGoogleMap.paths = new GoogleMapPath[0];
		refGoogleMap.markers = new GoogleMapMarker[0];
		refGoogleMap.mapType = GoogleMap2.MapType.RoadMap;
		
		refProducto.modoProducto = estadoProducto.Informacion;
		refProducto.texImagenCentralNGUI.mainTexture = refProducto.texNula;
		refProducto.UILabelImagenCentral.text = string.Empty;
		refProducto.hayTelefono = false;
		refProducto.telefono = string.Empty;
		
		refProducto.currentPregunta = 0;
		refProducto.currentImage = 0;
		
		refProducto.reproducirVideoAuto = false;
	}
	
	void Update()
	{
	}
}
