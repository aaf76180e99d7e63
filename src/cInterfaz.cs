/*
 * Drives the product screen's UI. Tab clicks set the product mode on a shared Producto2 and raise
 * a recalculation flag. Update turns that flag into a coroutine that sizes a clipping panel to the
 * width of a background sprite. Every frame, that sprite width is copied into tamanyoContendor,
 * which cItem divides among its grid columns. Going back destroys the spawned content and returns
 * to the splash or camera screen.
 */
using UnityEngine;
using System.Collections;

public class cInterfaz : MonoBehaviour {
	public Producto2 scriptProducto;
	public MainAplicacion2 scriptMain;
	public Webcam2 scripWebCam;
	public Transform izquierdaTop;
	public Transform derechaTop;	
	public Transform panel;
	public Transform clip;	
	public float tamanyoContendor; 
	public int numColumnas;
	public bool recalcular =false;
	
	void Start () {
		
	}
	
	
	/// <summary>
	/// Applies the same layout twice, once right away and once after the frame has finished.
	/// clipRange.z is set to the background sprite's width, and the clip panel is moved to local y
	/// 150.
	/// </summary>
	public IEnumerator recalcula() {
		if(panel != null){
			UISprite sprite = panel.GetComponent<UISprite>();
			UIPanel lPanel = clip.GetComponent<UIPanel>();
			Vector4 miVector = lPanel.clipRange;
			miVector.z= sprite.localSize.x;
			tamanyoContendor = sprite.localSize.x;
			lPanel.clipRange = miVector;
			UIDraggablePanel lDrag = lPanel.GetComponent<UIDraggablePanel>();
			lDrag.repositionClipping=true;		
			
			
			clip.transform.localPosition = new Vector3(clip.transform.localPosition.x,150,clip.transform.localPosition.z);
		}	
				
		yield return new WaitForEndOfFrame();
		// The flag is cleared only after the end-of-frame wait. Update runs once per frame before
		// this point, so one request from lanzar starts one coroutine.
		recalcular=false;
		if(panel != null){
			UISprite sprite = panel.GetComponent<UISprite>();
			UIPanel lPanel = clip.GetComponent<UIPanel>();
			Vector4 miVector = lPanel.clipRange;
			miVector.z= sprite.localSize.x;
			tamanyoContendor = sprite.localSize.x;
			lPanel.clipRange = miVector;
			UIDraggablePanel lDrag = lPanel.GetComponent<UIDraggablePanel>();
			lDrag.repositionClipping=true;		
			
			clip.transform.localPosition = new Vector3(clip.transform.localPosition.x,150,clip.transform.localPosition.z);
		}
	
		yield return null;
	}
	
	void Update () {
		if(recalcular )
		{
			StartCoroutine(recalcula());
		}
		
			// Keeps tamanyoContendor equal to the background sprite's width, whether or not a
			// recalculation is pending.
			if(panel != null){
				UISprite sprite = panel.GetComponent<UISprite>();
				tamanyoContendor = sprite.localSize.x;
			}
	}
	
	/// <summary>
	/// Does nothing unless the main script is on the product screen. Otherwise it requests a
	/// recalculation and picks the mode from the clicked object's name. An unmatched name leaves
	/// the mode unchanged but still sets the flag.
	/// </summary>
	public void lanzar(GameObject origen){
		
		if(scriptMain != null &&
			scriptMain.modoPantalla == estadoPantalla.Producto )
		{
			recalcular =true;
			switch(origen.name)
			{
			case "video" : 
							scriptProducto.modoProducto =estadoProducto.Videos ;
							break;
			case "geo" : 
							scriptProducto.modoProducto =estadoProducto.Geo ;
							break;
			case "imagenes":
							scriptProducto.modoProducto =estadoProducto.Imagenes ;
							// The central image sprite is shown only when the central image label
							// has text.
							if (scriptProducto.UILabelImagenCentral.text.Length == 0){
								scriptProducto.SpriteImagenCentral.enabled = false;
							}else {
								scriptProducto.SpriteImagenCentral.enabled = true;
							}
							break;
			case "info"  : 
							scriptProducto.modoProducto =estadoProducto.Informacion ;
							break;
			case "extras": 
							scriptProducto.modoProducto =estadoProducto.Extras ;
							break;
			case "premios":
							scriptProducto.modoProducto =estadoProducto.Premio ;
							break;
			case "encuesta": 
							scriptProducto.modoProducto =estadoProducto.Encuesta;
							// Shows the answer container child whose index equals the current
							// question, but only while that index is inside the question array.
							if(scriptProducto.currentPregunta < scriptProducto.encuestaArray.Length)
							{
						
								scriptProducto.ContenidoRespuestasEncuestas.transform.GetChild(scriptProducto.currentPregunta).gameObject.SetActive(true);
							}							
							break;
			
			
			}		
			
		}
	}
	
	public void encuesta(){
		scriptProducto.modoProducto = estadoProducto.Encuesta;
	}
	public void premio(){
		scriptProducto.modoProducto = estadoProducto.Premio;
	}	
	public void oferta(){
		// Reuses the extras button's click handler through SendMessage.
		scriptProducto.btnExtras.SendMessage("OnClick");
	}
	public void llamar(){
		// Opens the product's phone number as a tel: URL, which mobile platforms pass to the
		// dialer.
		Application.OpenURL("tel://" + scriptProducto.telefono);

	}
	/// <summary>
	/// Clears spawned content and then, in help mode, goes to the splash screen. Otherwise it goes
	/// to the camera screen with its viewer shown. Either way, the product mode resets to
	/// information and the bar text to its localized normal string.
	/// </summary>
	public void atras(){
		destruirPrebabs();
		if(scriptMain.modoAyuda){
			scriptMain.modoPantalla = estadoPantalla.Splash;
		}else{
			scriptMain.modoPantalla = estadoPantalla.Foto;
			scripWebCam.Visor.SetActive(true);
		}	
		scriptProducto.modoProducto =estadoProducto.Informacion ;
		scripWebCam.UILabeltextoBarra.text = Localization.Localize("strtextoBarraNormal");
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();	
	}
	/// <summary>
	/// Empties the six content containers under Producto2 by destroying each of their children.
	/// </summary>
	public void destruirPrebabs(){
		foreach (Transform child in scriptProducto.ContenidoImagen.transform) {
			GameObject.Destroy(child.gameObject);
		}	
		foreach (Transform child in scriptProducto.ContenidoVideo.transform) {
			GameObject.Destroy(child.gameObject);			
		}	
		foreach (Transform child in scriptProducto.ContenidoExtras.transform) {
			GameObject.Destroy(child.gameObject);			
		}		
		foreach (Transform child in scriptProducto.ContenidoMarkers.transform) {
			GameObject.Destroy(child.gameObject);			
		}		
		foreach (Transform child in scriptProducto.ContenidoRespuestasEncuestas.transform) {
			GameObject.Destroy(child.gameObject);			
		}
		foreach (Transform child in scriptProducto.ContenidoPremio.transform) {
			GameObject.Destroy(child.gameObject);			
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}	
}
