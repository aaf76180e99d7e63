/*
 * Sizes and fills one entry of a product grid and reports selections back to Producto2. Start
 * records the background sprite's original width. It then polls each frame for the cInterfaz on
 * "UI Root (2D)" and resizes once that is found. valores sets the texture, labels and index, and
 * ejecuta writes the index into the selection field of the current product mode.
 */
using UnityEngine;
using System.Collections;

public class cItem : MonoBehaviour
{
	public int indiceElemento;
	private Producto2 scriptProducto;
	/// <summary>
	/// The default -1 means the column count comes from cInterfaz.numColumnas; any other value is
	/// used as the column count.
	/// </summary>
	public int columnaItem = -1;
	private float tamanyoOriginal;
    public Transform fondo;
	/// <summary>
	/// When true, resize leaves the item untouched.
	/// </summary>
	public bool colocado =false;
    /// <summary>
    /// When true, resize changes the width but not the background's position.
    /// </summary>
    public bool mantenerPosicion = false;
	public GameObject objetoTocable;
    private cInterfaz scriptPrincipal  ;
	                          	
	void Start()
	{
		UISprite panel = fondo.GetComponent<UISprite>();
		tamanyoOriginal = panel.width;
		
		
		StartCoroutine(obtenScript());		
		// Set after the coroutine starts, but the coroutine always yields at least once before
		// calling resize, so this field is ready by then.
		objetoTocable = transform.FindChild("Image Button").gameObject;
	}
	
	
	public IEnumerator obtenScript () {
		// Polls once per frame until the root object exists and carries cInterfaz, so resize can
		// read the container width.
		while( scriptPrincipal == null){
			GameObject scriptPrincipalobjGO = GameObject.Find("UI Root (2D)");
			if( scriptPrincipalobjGO != null){
				scriptPrincipal = scriptPrincipalobjGO.GetComponent<cInterfaz>();
			}
				yield return null;
			}
		resize();
	}
	
	public void OnEnable (){
		Transform panelTexturaTransform = transform.FindChild("Imagen");
		if(panelTexturaTransform != null)
		{
			NGUITools.AddWidgetCollider(panelTexturaTransform.gameObject);
		}
	}
	
	public void valores(Producto2 aScriptProducto, Texture2D aImagen, string aEtiqueta, string aTexto, int indice)
	{
		scriptProducto= aScriptProducto;
		
		Transform panelTexturaTransform = transform.FindChild("Imagen");
		if(panelTexturaTransform != null)
		{
			panelTexturaTransform.GetComponent<UITexture>().mainTexture = aImagen ;
		}
		
		panelTexturaTransform = transform.FindChild("Etiqueta");
		if(panelTexturaTransform != null)
		{
			panelTexturaTransform.GetComponent<UILabel>().text = aEtiqueta;
		}
		panelTexturaTransform = transform.FindChild("Texto");
		if(panelTexturaTransform != null)
		{
				panelTexturaTransform.GetComponent<UILabel>().text = aTexto;
		}
		indiceElemento = indice;
		
	}
	
	public void resize()
	{
	int lNumColumnas= columnaItem;
		if(columnaItem ==-1){
			lNumColumnas= scriptPrincipal.numColumnas;
		}
		
		
		if(colocado == false)
		{			
			// Example: with a container of 1000 and 3 columns, newWidth is 1000*0.9/3 = 300. With
			// an original width of 200, ajusteColocacion is 50, shifting the background right by
			// half of the growth.
			float newWidth = scriptPrincipal.tamanyoContendor * 0.9F / lNumColumnas;
			float ajusteColocacion = (newWidth - tamanyoOriginal) / 2;			
			UISprite lSprite =fondo.GetComponent<UISprite>();
			
    
			
			if(mantenerPosicion ==false){
				fondo.localPosition = new Vector3(ajusteColocacion , 0f, 0f);
			}
			
			// The sprite width is truncated to an int, while the grid cell width below keeps the
			// fractional value.
			lSprite.width = (int)newWidth;
			if(objetoTocable != null){
				NGUITools.AddWidgetCollider(objetoTocable);
			}
			if(transform.parent != null){
				UIGrid lGrid =transform.parent.GetComponent<UIGrid>();
				if(lGrid != null){
					lGrid.cellWidth = newWidth;
					lGrid.maxPerLine = lNumColumnas;
					// Every item that resizes writes the same cell width and column count to its
					// parent grid and repositions it.
					lGrid.Reposition();
				}
			}
		}
	}
	
	public void ejecuta()
	{
		// Modes not listed here, such as information, leave every selection unchanged.
		switch (scriptProducto.modoProducto ){
		case estadoProducto.Extras:
			scriptProducto.currentExtra  = indiceElemento;
			break;

		case estadoProducto.Videos:
			scriptProducto.currentVideo = indiceElemento;
			break;
		case estadoProducto.Imagenes:
			scriptProducto.currentImage = indiceElemento;
			// In image mode, the item's texture, size and label are copied to the central image.
			scriptProducto.texImagenCentralNGUI.mainTexture = transform.FindChild("Imagen").GetComponent<UITexture>().mainTexture;
			scriptProducto.texImagenCentralNGUI.width = transform.FindChild("Imagen").GetComponent<UITexture>().width;
			scriptProducto.texImagenCentralNGUI.height = transform.FindChild("Imagen").GetComponent<UITexture>().height;
			scriptProducto.UILabelImagenCentral.text = transform.FindChild("Etiqueta").GetComponent<UILabel>().text;
			break;		
		case estadoProducto.Geo:
			scriptProducto.currentMarker = indiceElemento;
			break;
		case estadoProducto.Premio:
			scriptProducto.currentPremio = indiceElemento;
			break;
		case estadoProducto.Encuesta: 
			print ("currentPregunta: "  + scriptProducto.currentPregunta);
			scriptProducto.currentRespuesta = indiceElemento;
			break;
			
		}
	}
}
