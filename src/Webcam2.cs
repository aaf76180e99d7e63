/*
 * Sends a camera frame to an image-recognition web service and, when a match comes back, downloads
 * that node's data and fills the product screen from it. uploadJpg encodes the frame,
 * esperaCodifica wraps it in a form kept in formulario, and metodoPost posts it while timeOut
 * watches the shared dataRecived flag. A matched id leads to metodoObtenerDatosMarcador, which
 * loads the item image and then starts metodoObtenerDatosFicha to parse the product node as JSON
 * or XML into refProducto, refGoogleMap and spawned prefabs. The estadoBuscadoImagen and
 * estadoBuscadoInfo flags are set by the upload and cleared by each outcome, and Update reads them
 * every frame to swap the camera plane's shader. Prize images are saved under the persistent data
 * folder and read back by HayPremiosAcumulados and HaConseguidoEstePremio.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using MiniJSON;

/// <summary>
/// Every public reference below is dereferenced without null checks, so each must be assigned
/// before Start, Update or any upload runs.
/// </summary>
public class Webcam2 : MonoBehaviour {
	
	/// <summary>
	/// Supplies the screen mode read by Update, both service base URLs, the camera on/off calls and
	/// the splash object hidden once data arrives.
	/// </summary>
	public	MainAplicacion2 refMainAPlicacion;
    /// <summary>
    /// Receives everything parsed from a product node: texts, item arrays with their counts,
    /// feature flags and the containers that spawned prefabs are parented to.
    /// </summary>
    public  Producto2 refProducto;
    /// <summary>
    /// Its markers array is replaced with a fresh one each time a product has geo items.
    /// </summary>
    public GoogleMap2 refGoogleMap;
    public cInterfaz refcInterfaz;

    private Texture2D texture;
    /// <summary>
    /// Set by uploadJpg and read straight afterwards by esperaCodifica, so that call order has to
    /// hold.
    /// </summary>
    private JPGEncoder _encoder;
    public bool camaraEnPruebas;

    /// <summary>
    /// Copied from the uploaded texture and sent as the "ancho" and "alto" form fields.
    /// </summary>
    int photowidth;
    int photoheight;

    float timeRecorded = 0;
    int recordingNum = 0;
    private		 int 	ratio 				=  1;
    private		 int 	numRecordings 		= 500;
    /// <summary>
    /// First holds the recognition service's reply text, then is overwritten with the product id
    /// taken from the item's body when one exists.
    /// </summary>
    public string idImagen;
    /// <summary>
    /// Status line that shows progress, errors and the tips picked by the failed-attempt count.
    /// </summary>
    public UILabel	UILabeltextoBarra;
    /// <summary>
    /// Both flags go true in uploadJpg; while either is true, Update shows the reticle shader in
    /// photo mode.
    /// </summary>
    public bool estadoBuscadoImagen = false;
    public bool estadoBuscadoInfo = false;
    /// <summary>
    /// Shared between metodoPost and timeOut: set false just before the request and true once it
    /// completes or the timeout fires, which ends the timeOut loop.
    /// </summary>
    private bool dataRecived;
    /// <summary>
    /// Hands the form from esperaCodifica to metodoPost, which cannot take it as a parameter
    /// because it is started by name.
    /// </summary>
    private WWWForm formulario;
    /// <summary>
    /// Counts consecutive searches with no match; reset to 0 on a match and used to choose which
    /// tip is shown.
    /// </summary>
    private int contadorIntentosFallidos = 0;
    /// <summary>
    /// Bound to the "_Reticula" and "_Linea" slots of the Reticula shader when the search look is
    /// switched on.
    /// </summary>
    public Texture reticula;
    public Texture linea;
    /// <summary>
    /// Hidden while a search runs and shown again once both search flags are cleared.
    /// </summary>
    public GameObject Visor;

    /// <summary>
    ///  Runs on instantiation.
    /// </summary>
    //-------------------------------------------------------------------------
    void Awake() {
    }

    void Start() {
        // Starts with the localized default status text.
        UILabeltextoBarra.text = Localization.Localize("strtextoBarraNormal");

    }

	
	void Update() {
        // Only the Foto mode is handled, so in any other mode the camera plane keeps whatever
        // shader it had.
        estadoPantalla modo = refMainAPlicacion.modoPantalla;
        switch (modo)
        {
            case estadoPantalla.Foto:
                // Either flag still true means an upload or product lookup is in progress.
                if (estadoBuscadoImagen || estadoBuscadoInfo)
                {
                    // The shader name is compared first so Shader.Find and the texture binding run
                    // once per change rather than every frame.
                    if (refProducto.planoDeCamara.renderer.material.shader.name != "Reticula")
                    {
                        refProducto.planoDeCamara.renderer.material.shader = Shader.Find("Reticula");
                        // The reticle textures are bound only at the moment of switching; a fresh
                        // shader assignment needs them set again.
                        refProducto.planoDeCamara.renderer.material.SetTexture("_Reticula", reticula);
                        refProducto.planoDeCamara.renderer.material.SetTexture("_Linea", linea);
                        if (Visor.activeSelf)
                        {
                            Visor.SetActive(false);
                        }
                    }

                }
                else
                {
                    // Restores the plain camera look and brings back the Visor once no search is
                    // running.
                    if (refProducto.planoDeCamara.renderer.material.shader.name != "Unlit/Transparent")
                    {
                        refProducto.planoDeCamara.renderer.material.shader = Shader.Find("Unlit/Transparent");
                        if (!Visor.activeSelf)
                        {
                            Visor.SetActive(true);
                        }
                    }
                }

                break;
        }
    }




	public void ShowCamera() {
		// Camera control is delegated to refMainAPlicacion; this component holds no camera state
		// of its own.
		refMainAPlicacion.activarCamara();
    }
	
	public void HideCamera() {
		print("Camera Stop");
		// HideCamera and PauseCamera make the same call; only HideCamera also prints a log line.
		refMainAPlicacion.desactivarCamara();
	}

    public void PauseCamera()
    {
        refMainAPlicacion.desactivarCamara();
    }
    
    /// <summary>
    /// All work happens on the first step of this coroutine, before its only yield. It raises both
    /// search flags, copies the pixels, encodes them as a JPEG at quality 25 and starts the form
    /// step. The texture passed in is destroyed here, so the caller must not use it afterwards.
    /// </summary>
    public IEnumerator uploadJpg(Texture2D tex)
    {
        estadoBuscadoImagen = true;
        estadoBuscadoInfo = true;
        photowidth = tex.width;
    	photoheight = tex.height;
        Color[] pixeles = tex.GetPixels();
        _encoder = new JPGEncoder(pixeles, photowidth, photoheight, 25);
        _encoder.doEncoding();
        
        // StartCoroutine runs esperaCodifica up to its first yield at once, and its only yield is
        // the final yield break, so the encoder bytes are read before the texture is destroyed
        // below.
        StartCoroutine(esperaCodifica());

        // Destroy releases the caller's texture; its pixels were already copied into the encoder.
        Destroy(tex);
        pixeles = null;
        yield break;
    }

    /// <summary>
    /// Converts the JPEG bytes to Base64 text for the "buffer" field and adds the frame size as
    /// "ancho" and "alto". The form goes through formulario because metodoPost is started by name
    /// and gets no arguments.
    /// </summary>
    IEnumerator esperaCodifica() {
        WWWForm form = new WWWForm();

        string encodedThumbnail = System.Convert.ToBase64String(_encoder.GetBytes());

        form.AddField("buffer", encodedThumbnail);
        form.AddField("ancho", photowidth);
        form.AddField("alto", photoheight);

        formulario = form;
        // Started by string name so that timeOut can cancel it with StopCoroutine("metodoPost");
        // Unity only stops coroutines by name when they were started by that name.
        StartCoroutine("metodoPost");

        encodedThumbnail = null;
        form = null; 
        yield break;


    }

	
    /// <summary>
    /// Watchdog for the recognition request: it adds Time.deltaTime each frame until dataRecived
    /// turns true. Past 60 seconds it cancels metodoPost, shows the not-found text, clears both
    /// search flags and sets dataRecived so the loop ends.
    /// </summary>
    IEnumerator timeOut()
    {
        float maximoTiempo = 60;
        float tiempo = 0;
        while (!dataRecived)
        {
                tiempo += Time.deltaTime;
                if (tiempo > maximoTiempo)
                {
                    print("Interrumpiedno");
                    // Once cancelled, metodoPost never reaches the code after its yield, so the
                    // clean-up is done here instead.
                    StopCoroutine("metodoPost");
                    UILabeltextoBarra.text = Localization.Localize("strtextoBarraImagenNoEncontrada");
                    estadoBuscadoInfo = false;
                    estadoBuscadoImagen = false;
                    dataRecived = true;
                    yield break;
                }
            yield return null;
        }

        
        yield break;
    }

    /// <summary>
    /// Posts the encoded frame and reads the reply, an XML document whose text is the matched id. A
    /// reply without a hyphen counts as a match and starts the product lookup and the stored-prize
    /// scan; one with a hyphen counts as a miss, for example "-1".
    /// </summary>
    IEnumerator metodoPost()
    {
        WWWForm form = formulario;
        string b_url = refMainAPlicacion.webServiceImageUrl + "/consultarArbolString";
        // This reset has to come before timeOut starts; if the flag were still true from an
        // earlier search, the watchdog would end on its first check.
        dataRecived = false; //Al iniciar la busqueda pone que no ha encontrado datos
        StartCoroutine(timeOut()); //Lanza la cuenta atras para cuando no encuentra el marcador
        WWW www = new WWW(b_url, form);
        // The coroutine waits here until the request finishes; timeOut may stop it at this point.
        yield return www;

        dataRecived = true; //Si la data se resuelve aunque no sea correcta pone que ha obtenido la data.
        // On a network error both flags are cleared, so Update returns to the plain shader and the
        // Visor.
        if (www.error != null)
        {
            Debug.Log(www.error);
            UILabeltextoBarra.text = Localization.Localize("strtextoBarraErrImagen");
            estadoBuscadoInfo = false;
            estadoBuscadoImagen = false;
        }
        else
        {
            XmlDocument _doc = new XmlDocument();
            // With XmlResolver set to null, no DTDs or external entities are fetched while the
            // reply is parsed.
            _doc.XmlResolver = null;
            _doc.LoadXml(www.text);
            // InnerText of the whole document joins the text of all its nodes, which here is taken
            // as the image id.
            print("imgID: " + _doc.InnerText);
            idImagen = _doc.InnerText;
            estadoBuscadoImagen = false;
            // The hyphen test is the only check on the reply; any text without "-" is used as a
            // node id in the next URL.
            if (!idImagen.Contains("-"))
            {
                //Hay imagen, se busca la info y se descarga.
                StartCoroutine(metodoObtenerDatosMarcador(idImagen));
                // Runs alongside the product lookup; it lists saved prize files and is unrelated
                // to this reply's contents.
                StartCoroutine(HayPremiosAcumulados());
                UILabeltextoBarra.text = Localization.Localize("strtextoBarraImagenEncontrada");
                contadorIntentosFallidos = 0;
            }
            else
            {
                //No hay marcador.
                contadorIntentosFallidos++;
                // Misses one to three append the tip keys strConsejo1 to strConsejo3; from the
                // fourth miss in a row only the base text is shown. For example, the third miss
                // gives counter 3 and key "strConsejo3".
                if (contadorIntentosFallidos <= 3)
                {
                    UILabeltextoBarra.text = Localization.Localize("strtextoBarraImagenNoEncontrada") + "\n" + Localization.Localize("strConsejo" + contadorIntentosFallidos.ToString());
                }
                else
                {
                    UILabeltextoBarra.text = Localization.Localize("strtextoBarraImagenNoEncontrada");
                }
                // Only the info flag is cleared here; on a match it stays true, keeping the
                // reticle on screen until the product lookup ends.
                estadoBuscadoInfo = false;
            }
        }
        // Cleared for every completed reply, whether the request failed, matched or missed.
        estadoBuscadoImagen = false;
        www = null;
        form = null;
        // formulario is emptied, so each post needs a fresh form from esperaCodifica.
        formulario = null;
    }

    /// <summary>
    /// Fetches the matched node from webServiceDatosUrl + "rest/node/" + id, decodes its Base64
    /// image from field_item_imagen_64 and reads the product id from the body's first value. It
    /// then shows the image and starts metodoObtenerDatosFicha with that id.
    /// </summary>
    public IEnumerator metodoObtenerDatosMarcador(string imagenID)
    {
        string b_url = refMainAPlicacion.webServiceDatosUrl + "rest/node/" + imagenID;
        WWW www = new WWW(b_url);
        
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            UILabeltextoBarra.text = Localization.Localize("strtextoBarraErrDatos");
            estadoBuscadoInfo = false;
            estadoBuscadoImagen = false;
            // On a failed request the search flags are cleared and the spinner is hidden, and no
            // product lookup starts.
            refProducto.Spinner.SetActive(false);
            yield break;
        }
        else
        {
            string Response = www.text;
            string nombreProducto = string.Empty;
            string categoriaProducto = string.Empty;
            string idFicha = string.Empty;
            byte[] data;


            // IsJson only looks at the first and last characters; any other reply is parsed as
            // XML.
            if (IsJson(Response))
            {

                var dict = Json.Deserialize(Response) as Dictionary<string, object>;

                // The path field_item_imagen_64 / und / first item / value must exist; the casts
                // and index throw if it is missing.
                IDictionary dictimg64 = (IDictionary)dict["field_item_imagen_64"];
                IList imgs64 = (IList)dictimg64["und"];
                var imagen = ((IDictionary)imgs64[0])["value"].ToString();
                data = Convert.FromBase64String(imagen);
                

                //Se añade esta linea dentro del if para evitar un error si alguna ficha no tiene descripción
                if (dict["body"].ToString().Contains("Dictionary"))
                {
                    // Reached only when the body value's ToString contains "Dictionary", which
                    // holds when MiniJSON returned an object, because Dictionary's ToString gives
                    // its type name; a list or string skips the block. The key must exist and its
                    // value must not be null.
                    IDictionary dictdescripcion = (IDictionary)dict["body"];
                    IList descripones = (IList)dictdescripcion["und"];
                    // Without a body, idFicha stays empty and the next lookup requests
                    // "rest/node/" with no id.
                    idFicha = ((IDictionary)descripones[0])["value"].ToString();
                    // From here on idImagen holds the product id.
                    idImagen = idFicha; //Cargamos en la variable global el id de la ficha.
                }

            }
            else
            {
                XmlDocument _doc = new XmlDocument();
                _doc.XmlResolver = null;
                _doc.LoadXml(www.text);  
                // Same path as the JSON branch; only the first item's value is read.
                var imagen = _doc.SelectSingleNode("result/field_item_imagen_64/und/item/value").InnerText;
                data = Convert.FromBase64String(imagen);

                // The body path is selected twice: once to test that it exists and once to read
                // it.
                if (_doc.SelectSingleNode("result/body/und/item/value") != null)
                {
                    idFicha = _doc.SelectSingleNode("result/body/und/item/value").InnerText;
                    idImagen = idFicha; //Cargamos en la variable global el id de la ficha.
                }
               
            }

            // The 10 by 10 size is only a placeholder; LoadImage resizes the texture to the
            // decoded image.
            Texture2D texturaImagen = new Texture2D(10, 10);
            texturaImagen.LoadImage(data);
            // The UIStretch base size is set to the decoded pixel size, for example 640 by 480,
            // before the texture is shown.
            refProducto.texDescargadaNGUI.gameObject.GetComponent<UIStretch>().initialSize = new Vector2(texturaImagen.width, texturaImagen.height);
            refProducto.texDescargadaNGUI.mainTexture = texturaImagen;
            // The product lookup starts only after the image step succeeds, so a failed image
            // fetch stops the chain.
            StartCoroutine(metodoObtenerDatosFicha(idFicha));

            data = null;
            // texDescargada is cleared; the image shown is the one now on texDescargadaNGUI.
            refProducto.texDescargada = null;
            Response = null;
            texturaImagen = null;
        }

        www = null;
       
    }

   

    

    /// <summary>
    /// Fetches the product node and fills the product screen. JSON and XML replies go through two
    /// parallel branches that read the same fields: title, body, images, videos, extras, geo points
    /// with latitude and longitude, offers, autoplay, prizes, surveys and phone. Each optional
    /// field either allocates refProducto arrays and counts or spawns prefabs under its container.
    /// Afterwards it switches to the product screen, loads the map, asks the grids to reposition
    /// and reports the title to analytics.
    /// </summary>
    private IEnumerator metodoObtenerDatosFicha(string fichaID)
    {
        string b_url = refMainAPlicacion.webServiceDatosUrl + "rest/node/" + fichaID;
        WWW www = new WWW(b_url);
        yield return www;
        

        if (www.error != null)
        {
            Debug.Log(www.error);
            UILabeltextoBarra.text = Localization.Localize("strtextoBarraErrDatos");
            estadoBuscadoInfo = false;
            estadoBuscadoImagen = false;
            // A failure here leaves the image already shown by metodoObtenerDatosMarcador in
            // place.
            refProducto.Spinner.SetActive(false);
            yield break;
        }
        else
        {
            string Response = www.text;
            string nombreProducto = string.Empty;
            string categoriaProducto = string.Empty;
            string descripcionProducto = string.Empty;

            if (IsJson(Response))
            {
                var dict = Json.Deserialize(Response) as Dictionary<string, object>;

                // The title must be a JSON string; the cast throws on any other value.
                nombreProducto = (string)dict["title"];


                //Se añade esta linea dentro del if para evitar un error si alguna ficha no tiene descripción
                if (dict["body"].ToString().Contains("Dictionary"))
                {
    
                    // Same first-value path as in metodoObtenerDatosMarcador; here it supplies the
                    // description text.
                    IDictionary dictdescripcion = (IDictionary)dict["body"];
                    IList descripones = (IList)dictdescripcion["und"];
                    descripcionProducto = ((IDictionary)descripones[0])["value"].ToString();

                }
     



                // Each image is downloaded by its own coroutine with its list position; position 0
                // becomes the central image. Gallery children are added in the order downloads
                // finish, which may differ from list order.
                if (dict["field_ficha_imagenes"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictimagenes = (IDictionary)dict["field_ficha_imagenes"];
                    IList imgs = (IList)dictimagenes["und"];
                    int indiceimageArray = 0;
                    refProducto.numImagenes = imgs.Count;

                    foreach (IDictionary img in imgs)
                    {
                        var descricionimagen = img["title"].ToString();
                        var uri = img["uri"].ToString();
                        var urisplit = uri.Split('/');
                        var nombreimagen = urisplit[urisplit.Length - 1];
                        // The GUIContent carries the file name as text and the image title as
                        // tooltip; loadImageUrlContent uses the tooltip as the caption.
                        GUIContent ImagenContent = new GUIContent(nombreimagen,null, descricionimagen);

                        StartCoroutine(loadImageUrlContent(refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombreimagen, ImagenContent, indiceimageArray));
                        indiceimageArray++;
                    }
                }

                if (dict["field_ficha_videos"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictvideos = (IDictionary)dict["field_ficha_videos"];
                    IList videos = (IList)dictvideos["und"];
                    int indicevideoArray = 0;
                    // Each video entry has the description as text, texVideos as icon and the full
                    // file URL as tooltip.
                    refProducto.videoArray = new GUIContent[videos.Count];
                    refProducto.numVideos = videos.Count;

                    foreach (IDictionary vid in videos)
                    {
                        var descricionvideo = vid["description"].ToString();
                        var uri = vid["uri"].ToString();
                        var urisplit = uri.Split('/');
                        var nombrevideo = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + urisplit[urisplit.Length - 1];

                        refProducto.videoArray[indicevideoArray] = new GUIContent(descricionvideo, refProducto.texVideos, nombrevideo);

                        // The prefab is loaded from Resources by name on every pass, so
                        // "videoPrefab" must exist in a Resources folder.
                        GameObject video = (GameObject)Instantiate(Resources.Load("videoPrefab"));
                        video.GetComponent<cItem>().valores(refProducto, null, descricionvideo, string.Empty, indicevideoArray);
                        video.transform.parent = refProducto.ContenidoVideo.transform;
                        // Assigning transform.parent keeps the world scale, which changes the
                        // local scale under a scaled parent; resetting it to 1 makes items match
                        // their container.
                        video.transform.localScale = new Vector3(1, 1, 1);
                        indicevideoArray++;
                    }
                }

                if (dict["field_ficha_extras"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictextras = (IDictionary)dict["field_ficha_extras"];
                    IList extras = (IList)dictextras["und"];
                    int indiceextrasArray = 0;

                    //Introducimos las extras de tipo de ofertas también
                    if (dict["field_ficha_ofertas"].ToString().Contains("Dictionary"))
                    {
                        // Extras and offers share extraArray, with offers placed after the extras.
                        // For example, 2 extras and 3 offers give length 5: extras fill 0 to 1 and
                        // offers fill 2 to 4.
                        IDictionary dictofertas = (IDictionary)dict["field_ficha_ofertas"];
                        IList ofertas = (IList)dictofertas["und"];
                        refProducto.extraArray = new GUIContent[extras.Count + ofertas.Count];
                    }
                    else
                    {
                        refProducto.extraArray = new GUIContent[extras.Count];
                    }
                    // numExtras counts only the extras, not the offers appended later.
                    refProducto.numExtras = extras.Count;

                    foreach (IDictionary extr in extras)
                    {
                        var descricionextra = extr["title"].ToString();
                        var url = extr["url"].ToString();
                        // For extras the tooltip is the link URL and the text is the title.
                        refProducto.extraArray[indiceextrasArray] = new GUIContent(descricionextra, null, url);

                        GameObject extra = (GameObject)Instantiate(Resources.Load("extraPrefab"));
                        extra.GetComponent<cItem>().valores(refProducto, null, descricionextra, string.Empty, indiceextrasArray);
                        extra.transform.parent = refProducto.ContenidoExtras.transform;
                        extra.transform.localScale = new Vector3(1, 1, 1);
                        indiceextrasArray++;
                    }
                }

                if (dict["field_ficha_geo"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictgeos = (IDictionary)dict["field_ficha_geo"];
                    IList geos = (IList)dictgeos["und"];
                    int indiceGeoArray = 0;
                    int indiceGeoArrayLat = 0;
                    int indiceGeoArrayLon = 0;
                    // Both marker arrays are sized by the geo list; the latitude and longitude
                    // lists below are matched to markers by position.
                    refProducto.mapMarkersArray = new GUIContent[geos.Count];
                    refGoogleMap.markers = new GoogleMapMarker[geos.Count];
                    refProducto.numPois = geos.Count;

                    foreach (IDictionary geo in geos)
                    {
                        string descr = string.Empty;
                        if (geo["title"] != null)
                        {
                            descr = geo["title"].ToString();
                        }
                        refProducto.mapMarkersArray[indiceGeoArray] = new GUIContent(indiceGeoArray.ToString(), null, descr);


                        refGoogleMap.markers[indiceGeoArray] = new GoogleMapMarker();
                        // Marker n gets the nth value of GoogleMapColor, so the enum needs at
                        // least as many values as there are geo items for every marker to have a
                        // named color.
                        refGoogleMap.markers[indiceGeoArray].color = (GoogleMapColor)indiceGeoArray;

                        refGoogleMap.markers[indiceGeoArray].size = GoogleMapMarker.GoogleMapMarkerSize.Mid;
                        refGoogleMap.markers[indiceGeoArray].label = indiceGeoArray.ToString();
                        // Each marker holds exactly one location, whose coordinates are filled in
                        // by the next two loops.
                        refGoogleMap.markers[indiceGeoArray].locations = new GoogleMapLocation[1]; 
                        refGoogleMap.markers[indiceGeoArray].locations[0] = new GoogleMapLocation();


                        GameObject marker = (GameObject)Instantiate(Resources.Load("markerPrefab"));
                        marker.GetComponent<cItem>().valores(refProducto, null, indiceGeoArray.ToString(), string.Empty, indiceGeoArray);
                        marker.transform.parent = refProducto.ContenidoMarkers.transform;
                        marker.transform.localScale = new Vector3(1, 1, 1);
                        indiceGeoArray++;
                    }

                    // Latitude is read without the Dictionary test, so the field must be an object
                    // whenever geo items exist, and its list may not be longer than the geo list.
                    IDictionary dictgeosLat = (IDictionary)dict["field_ficha_latitud"];
                    IList geosLat = (IList)dictgeosLat["und"];
                    foreach (IDictionary geolat in geosLat)
                    {
                        string lat = string.Empty;
                        if (geolat["value"] != null)
                        {
                            lat = geolat["value"].ToString();
                        }
                        float latitud;
                        // The TryParse result is ignored: text that does not parse, or an empty
                        // value, leaves 0. Parsing uses the current culture's decimal separator.
                        float.TryParse(lat, out latitud);
                        refGoogleMap.markers[indiceGeoArrayLat].locations[0].latitude = latitud;
                        refGoogleMap.markers[indiceGeoArrayLat].locations[0].address = string.Empty;

                        indiceGeoArrayLat++;
                    }


                    // Longitudes follow the same positional rule: the nth value goes to the nth
                    // marker.
                    IDictionary dictgeosLon = (IDictionary)dict["field_ficha_longitud"];
                    IList geosLon = (IList)dictgeosLon["und"];
                    foreach (IDictionary geolon in geosLon)
                    {
                        string lon = string.Empty;
                        if (geolon["value"] != null)
                        {
                            lon = geolon["value"].ToString();
                        }
                        float longitud;
                        float.TryParse(lon, out longitud);
                        refGoogleMap.markers[indiceGeoArrayLon].locations[0].longitude = longitud;
                        indiceGeoArrayLon++;
                    }

                }

                // Offers are written after any extras, or into a fresh array sized for offers
                // alone when there are no extras.
                if (dict["field_ficha_ofertas"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictofertas = (IDictionary)dict["field_ficha_ofertas"];
                    IList ofertas = (IList)dictofertas["und"];
                    int indiceOfertas = 0;
                    int indiceProductosEnOferta = 1;//Solo puede haber un producto en oferta
                    // hayOferta is set as soon as the field holds an object, even if its list is
                    // empty.
                    refProducto.hayOferta = true;

                    if (dict["field_ficha_extras"].ToString().Contains("Dictionary"))
                    {
                        IDictionary dictextras = (IDictionary)dict["field_ficha_extras"];
                        IList extras = (IList)dictextras["und"];
                        // The offer index starts at the extras count, matching the array sized in
                        // the extras block. For example, with 2 extras the first offer goes to
                        // index 2.
                        indiceOfertas = extras.Count;

                    }
                    else
                    {
                        refProducto.extraArray = new GUIContent[ofertas.Count];
                    } 

                    foreach (IDictionary oferta in ofertas)
                    {

                        var uri = oferta["uri"].ToString();
                        var urisplit = uri.Split('/');
                        var nombrefichero = urisplit[urisplit.Length - 1];
                        var descricionoferta = oferta["description"].ToString();

                        var descr = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombrefichero;
                        // For offers the tooltip is the full file URL built from the uri's last
                        // segment.
                        refProducto.extraArray[indiceOfertas] = new GUIContent(descricionoferta, null, descr);

                        GameObject itemOferta = (GameObject)Instantiate(Resources.Load("ofertaPrefab"));
                        itemOferta.GetComponent<cItem>().valores(refProducto, null, descricionoferta, string.Empty, indiceOfertas);
                        itemOferta.transform.parent = refProducto.ContenidoExtras.transform;
                        itemOferta.transform.localScale = new Vector3(1, 1, 1);
                        indiceOfertas++;
                        indiceProductosEnOferta++;

                    }
                }

                // Any item whose value is "1" turns autoplay on; nothing here turns it off.
                if (dict["field_ficha_autovideo"].ToString().Contains("Dictionary"))
                {
                    IDictionary dictvideoauto = (IDictionary)dict["field_ficha_autovideo"];
                    IList videoautos = (IList)dictvideoauto["und"];

                    foreach (IDictionary videoauto in videoautos)
                    {
                        var playvalue = videoauto["value"].ToString();
                        if (playvalue == "1" )
                        {
                            refProducto.reproducirVideoAuto = true;

                        }

                    }
                }

                //Gestion del premio.
                if (dict["field_ficha_num_premios"].ToString().Contains("Dictionary"))
                {
                    //Hay premios, primero de todo verificamos que dependiendo de los hits ofrecemos uno
                    int numpremios = 0;
                    // Prize rule: with numpremios prizes spaced every numveces hits, a prize is
                    // offered when hits is a multiple of numveces no larger than numpremios times
                    // numveces. Missing visit or hit fields leave them at 0.
                    int numveces = 0;
                    int hits = 0;
                    // ofrecePremio is set as soon as the prize-count field exists, whether or not
                    // the hit test passes.
                    refProducto.ofrecePremio = true;

                    IDictionary dictnumpremios = (IDictionary)dict["field_ficha_num_premios"];
                    IList lnumpremios = (IList)dictnumpremios["und"];

                    foreach (IDictionary dn in lnumpremios)
                    {
                        var str_numpremios = dn["value"].ToString();
                        // With several items the last value wins; int.Parse throws on text that is
                        // not a whole number.
                        numpremios = int.Parse(str_numpremios);

                    }

                    // The visit and hit counts keep 0 when their fields are empty.
                    if (dict["field_ficha_num_veces"].ToString().Contains("Dictionary"))
                    {
                        IDictionary dictnumveces = (IDictionary)dict["field_ficha_num_veces"];
                        IList lnumveces = (IList)dictnumveces["und"];

                        foreach (IDictionary dn in lnumveces)
                        {
                            var str_numveces = dn["value"].ToString();
                            numveces = int.Parse(str_numveces);

                        }
                    }
                    if (dict["field_ficha_hits"].ToString().Contains("Dictionary"))
                    {
                        IDictionary dictnumhits = (IDictionary)dict["field_ficha_hits"];
                        IList lnumhits = (IList)dictnumhits["und"];

                        foreach (IDictionary dn in lnumhits)
                        {
                            var str_hits = dn["value"].ToString();
                            hits = int.Parse(str_hits);

                        }
                    }

                    // numveces > 0 guards the modulo. For example, numpremios 3 and numveces 5
                    // give prizes at hits 0, 5, 10 and 15; at 10 the test passes and the prize
                    // number is 10 / 5 = 2, while 20 fails because it is above 15.
                    if (numveces > 0 && (hits <= (numpremios*numveces)) && (hits % numveces ==0)) 
                    {
                        if (dict["field_ficha_premio"].ToString().Contains("Dictionary"))
                        {
                            IDictionary dictitempremios = (IDictionary)dict["field_ficha_premio"];
                            IList litempremios = (IList)dictitempremios["und"];

                            foreach (IDictionary tp in litempremios)
                            {
                                var uri = tp["uri"].ToString();
                                var urisplit = uri.Split('/');
                                var nombrefichero = urisplit[urisplit.Length - 1];
                                // The saved-prize check looks for the uri's last segment inside
                                // stored file names, so it finds the file only if the saved name
                                // contains that segment.
                                if (HaConseguidoEstePremio(nombrefichero) == false)
                                {
                                    //Solo descargamos el premio si no lo posee todavia.
                                    var urlpremio = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombrefichero;
                                    // Saved as "premio_" + prize number + "_" + filename; for
                                    // example hits 10, numveces 5 and "copa.png" give
                                    // "premio_2_copa.png". HayPremiosAcumulados later finds saved
                                    // prizes by the "premio" in these names.
                                    StartCoroutine(guardarImagen(urlpremio, "premio_" + (hits / numveces) + "_" + tp["filename"].ToString()));
                                    // hayPremio means a new prize download was started during this
                                    // lookup.
                                    refProducto.hayPremio = true;
                                }
                                //Se guardan los premios en una carpeta para cargar las imagenes cuando se desee
                                
                            }

                        }

                    }
                }

                //Gestion de encuestas.
                if (dict["field_ficha_encuesta"].ToString().Contains("Dictionary"))
                {
                    // Each survey item is text in the form question(answer;answer;...). For
                    // example "Te gusta?(Si;No)" yields the question "Te gusta?" and the answers
                    // "Si" and "No".
                    IDictionary dictencuesta = (IDictionary)dict["field_ficha_encuesta"];
                    IList encuestas = (IList)dictencuesta["und"];
                    refProducto.hayEncuesta = true;

                    int indiceExcuestasArray = 0;

                    refProducto.encuestaArray = new GUIContent[encuestas.Count];
                    foreach (IDictionary encu in encuestas)
                    {
                        string descr = encu["value"].ToString();
                        // The survey entry keeps its index as text and the whole raw item as
                        // tooltip.
                        refProducto.encuestaArray[indiceExcuestasArray] = new GUIContent(indiceExcuestasArray.ToString(), null, descr);


                        int indiceStartPreguntas = descr.IndexOf("(");
                        int indiceEndPreguntas = descr.IndexOf(")");

                        // Both indices must be above 0, so a "(" in the first position or a
                        // missing ")" makes the item count as malformed.
                        if ((indiceStartPreguntas > 0) && (indiceEndPreguntas > 0))
                        {
                            string strPregutaEncuesta = descr.Substring(0, indiceStartPreguntas);
                            string strRespuestas = descr.Substring(indiceStartPreguntas + 1, indiceEndPreguntas - (indiceStartPreguntas + 1));

                            string[] arrayRespuesta = strRespuestas.Split(';');

                            GameObject LabelPreguntaEncuesta = (GameObject)Instantiate(Resources.Load("aLabelPreguntaEncuestaPrebab"));
                            // Each question object is named with its survey index, for example
                            // "ContenidoRespuestas0".
                            LabelPreguntaEncuesta.name = "ContenidoRespuestas" + indiceExcuestasArray;
                            // The prefab must have a child named "Etiqueta" with a UILabel, and
                            // the answers prefab a child named "Caja"; FindChild returns null
                            // otherwise.
                            Transform etiqueta = LabelPreguntaEncuesta.transform.FindChild("Etiqueta");
                            etiqueta.GetComponent<UILabel>().text = strPregutaEncuesta;



                            LabelPreguntaEncuesta.transform.parent = refProducto.ContenidoRespuestasEncuestas.transform;
                            LabelPreguntaEncuesta.transform.localScale = new Vector3(1, 1, 1);
                            LabelPreguntaEncuesta.transform.localPosition = new Vector3(0, 0, 0);

                            GameObject ContenidoRespuestas = (GameObject)Instantiate(Resources.Load("ContenidoRespuestasPrefab"));
                            ContenidoRespuestas.transform.parent = LabelPreguntaEncuesta.transform;
                            ContenidoRespuestas.transform.localScale = new Vector3(1, 1, 1);
                            ContenidoRespuestas.transform.localPosition = new Vector3(0, 0, 0);

                            Transform hijo = ContenidoRespuestas.transform.FindChild("Caja");

                            int IndiceRespueta = 0;

                            foreach (string Respuesta in arrayRespuesta)
                            {


                                GameObject encuesta = (GameObject)Instantiate(Resources.Load("encuestaPrefab"));
                                // Answer indices restart at 0 for each question, so they number
                                // answers within one question only.
                                encuesta.GetComponent<cItem>().valores(refProducto, null, Respuesta, string.Empty, IndiceRespueta);
                              encuesta.GetComponent<cItem>().mantenerPosicion = true;
                                encuesta.GetComponent<cItem>().columnaItem = 1; 
                                encuesta.transform.parent = hijo;
                                encuesta.transform.localScale = new Vector3(1, 1, 1);

                                IndiceRespueta++;
                            }

                            // The question object starts inactive once all its answers are built.
                            LabelPreguntaEncuesta.SetActive(false);

                            indiceExcuestasArray++;


                        }
                        else
                        {
                            // A malformed item clears hayEncuesta even if other items were
                            // well-formed. The index does not advance, so the next item reuses the
                            // same array slot.
                            refProducto.hayEncuesta = false;
                        }

                    }
                }

                if (dict["field_ficha_telefono"].ToString().Contains("Dictionary"))
                {
                    IDictionary dicttelefono = (IDictionary)dict["field_ficha_telefono"];
                    IList ltelefono = (IList)dicttelefono["und"];

                    foreach (IDictionary dn in ltelefono)
                    {
                        // With several phone items the last one wins.
                        refProducto.telefono = dn["value"].ToString();
                        refProducto.hayTelefono = true;

                    }

                    
                }

                
                

                dict = null;
                Response = null;
            }
            else
            {
                // Mirrors the JSON branch using XPath paths under result/.../und/item. SelectNodes
                // on a missing path returns an empty list, while reading InnerText from a missing
                // SelectSingleNode result throws.
                XmlDocument _doc = new XmlDocument();
                _doc.XmlResolver = null;
                _doc.LoadXml(www.text);
                //Lectura del resultado del WebService de Drupal
                //Nombre del producto
                nombreProducto = _doc.SelectSingleNode("result/title").InnerText;

                //Se añade esta linea dentro del if para evitar un error si alguna ficha no tiene descripción
                if (_doc.SelectSingleNode("result/body/und/item/value") != null)
                {
                    descripcionProducto = _doc.SelectSingleNode("result/body/und/item/value").InnerText;
                }


                //Se obtiene la url de la imagen
                if (_doc.SelectSingleNode("result/field_ficha_imagenes/und/item") != null)
                {
                    int indiceimageArray = 0;
                    // The same node list is selected again for each use: once for the count and
                    // once for the loop.
                    refProducto.numImagenes = _doc.SelectNodes("result/field_ficha_imagenes/und/item").Count;

                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_imagenes/und/item"))
                    {

                        var descricionimagen = elem.SelectSingleNode("title").InnerText;
                        var uri = elem.SelectSingleNode("uri").InnerText;
                        var urisplit = uri.Split('/');
                        var nombreimagen = urisplit[urisplit.Length - 1];
                        

                        GUIContent ImagenContent = new GUIContent(nombreimagen, null, descricionimagen);

                        StartCoroutine(loadImageUrlContent(refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombreimagen, ImagenContent, indiceimageArray));
                        indiceimageArray++;

                    }

                }

                //Obtenemos el número de videos asociados a este producto
                if (_doc.SelectSingleNode("result/field_ficha_videos/und/item") != null)
                {
                    // Video entries are built exactly as in the JSON branch: description, shared
                    // video icon, full file URL.
                    refProducto.videoArray = new GUIContent[_doc.SelectNodes("result/field_ficha_videos/und/item").Count];
                    int indicevideoArray = 0;
                    refProducto.numVideos = _doc.SelectNodes("result/field_ficha_videos/und/item").Count;

                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_videos/und/item"))
                    {
                        var descricionvideo = elem.SelectSingleNode("description").InnerText;
                        var uri = elem.SelectSingleNode("uri").InnerText;
                        var urisplit = uri.Split('/');
                        var nombrefichero = urisplit[urisplit.Length - 1];
                        var nombrevideo = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombrefichero;

                        refProducto.videoArray[indicevideoArray] = new GUIContent(descricionvideo, refProducto.texVideos, nombrevideo);

                        GameObject video = (GameObject)Instantiate(Resources.Load("videoPrefab"));
                        video.GetComponent<cItem>().valores(refProducto, null, descricionvideo, string.Empty, indicevideoArray);
                        video.transform.parent = refProducto.ContenidoVideo.transform;
                        video.transform.localScale = new Vector3(1, 1, 1);
                        indicevideoArray++;

                    }

                }

                if (_doc.SelectSingleNode("result/field_ficha_extras/und/item")!= null)
                {
                    int indiceextraArray = 0;
                    //Compruebo si hay extras tipo oferta, si las hay las añado al array de extras
                    if (_doc.SelectSingleNode("result/field_ficha_ofertas/und/item") != null)
                    {
                        // Same shared layout as the JSON branch: extras first, offers after them
                        // in one array.
                        refProducto.extraArray = new GUIContent[_doc.SelectNodes("result/field_ficha_extras/und/item").Count + _doc.SelectNodes("result/field_ficha_ofertas/und/item").Count];
                    }
                    else
                    {
                        refProducto.extraArray = new GUIContent[_doc.SelectNodes("result/field_ficha_extras/und/item").Count];
                    } 
                    
                    // Only extras are counted in numExtras.
                    refProducto.numExtras = _doc.SelectNodes("result/field_ficha_extras/und/item").Count;

                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_extras/und/item"))
                    {
                        var descricionextra = elem.SelectSingleNode("title").InnerText;
                        var url = elem.SelectSingleNode("url").InnerText;

                        refProducto.extraArray[indiceextraArray] = new GUIContent(descricionextra, null, url);

                        GameObject extra = (GameObject)Instantiate(Resources.Load("extraPrefab"));
                        extra.GetComponent<cItem>().valores(refProducto, null, descricionextra, string.Empty, indiceextraArray);
                        extra.transform.parent = refProducto.ContenidoExtras.transform;
                        extra.transform.localScale = new Vector3(1, 1, 1);
                        indiceextraArray++;

                    }

                }




                if (_doc.SelectSingleNode("result/field_ficha_geo/und/item") != null)
                {
                    int indiceGeoArray = 0;
                    int indiceGeoArrayLat = 0;
                    int indiceGeoArrayLon = 0;
                    // Marker arrays are sized by the geo item count; the latitude and longitude
                    // loops below fill them by position.
                    refProducto.mapMarkersArray = new GUIContent[_doc.SelectNodes("result/field_ficha_geo/und/item").Count];
                    refGoogleMap.markers = new GoogleMapMarker[_doc.SelectNodes("result/field_ficha_geo/und/item").Count];
                    refProducto.numPois = _doc.SelectNodes("result/field_ficha_geo/und/item").Count;

                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_geo/und/item"))
                    {
                        // Unlike the JSON branch, a geo item without a title element throws here.
                        var descr = elem.SelectSingleNode("title").InnerText;
                        refProducto.mapMarkersArray[indiceGeoArray] = new GUIContent(indiceGeoArray.ToString(), null, descr);

                        refGoogleMap.markers[indiceGeoArray] = new GoogleMapMarker();
                        refGoogleMap.markers[indiceGeoArray].color = (GoogleMapColor)indiceGeoArray;
                        refGoogleMap.markers[indiceGeoArray].size = GoogleMapMarker.GoogleMapMarkerSize.Mid;
                        refGoogleMap.markers[indiceGeoArray].label = indiceGeoArray.ToString();
                        refGoogleMap.markers[indiceGeoArray].locations = new GoogleMapLocation[1];
                        refGoogleMap.markers[indiceGeoArray].locations[0] = new GoogleMapLocation();
                        
                        
                        GameObject marker = (GameObject)Instantiate(Resources.Load("markerPrefab"));
                        marker.GetComponent<cItem>().valores(refProducto, null, indiceGeoArray.ToString(), string.Empty, indiceGeoArray);
                        marker.transform.parent = refProducto.ContenidoMarkers.transform;
                        marker.transform.localScale = new Vector3(1, 1, 1);
                        indiceGeoArray++;

                    }
                    // If the latitude path is missing, the list is empty and markers keep default
                    // coordinates.
                    foreach (XmlElement elemlat in _doc.SelectNodes("result/field_ficha_latitud/und/item"))
                    {
                        var lat = elemlat.SelectSingleNode("value").InnerText;
                        float latitud;
                        float.TryParse(lat, out latitud);
                        // float.TryParse results are ignored; unparsable text gives 0 under the
                        // current culture.
                        refGoogleMap.markers[indiceGeoArrayLat].locations[0].latitude = latitud;
                        refGoogleMap.markers[indiceGeoArrayLat].locations[0].address = string.Empty;
                        indiceGeoArrayLat++;

                    }
                    foreach (XmlElement elemlon in _doc.SelectNodes("result/field_ficha_longitud/und/item"))
                    {
                        var lon = elemlon.SelectSingleNode("value").InnerText;
                        float longuitud;
                        float.TryParse(lon, out longuitud);
                        // Longitudes are matched to markers by position, as in the latitude loop.
                        refGoogleMap.markers[indiceGeoArrayLon].locations[0].longitude = longuitud;
                        indiceGeoArrayLon++;

                    }

            }


                if (_doc.SelectSingleNode("result/field_ficha_ofertas/und/item") != null)
                {
                    int indiceOfertas = 0;
                    int indiceProductosEnOferta = 1; //Solo puede haber un producto en oferta
                    refProducto.hayOferta = true;
                   
                    //Si hay extras rellenados previamente comenzamos en la posicion siguiente a la ultima extra para almacenarlas en orden.
                    if (_doc.SelectSingleNode("result/field_ficha_extras/und/item") != null)
                    {
                        // Offers continue after the extras already stored, keeping the same layout
                        // as the JSON branch.
                        indiceOfertas = _doc.SelectNodes("result/field_ficha_extras/und/item").Count;

                    }
                    else
                    {
                        // With no extras, the array is sized for the offers alone.
                        refProducto.extraArray = new GUIContent[_doc.SelectNodes("result/field_ficha_ofertas/und/item").Count];
                    }

                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_ofertas/und/item"))
                    {

                        var uri = elem.SelectSingleNode("uri").InnerText;
                        var urisplit = uri.Split('/');
                        var nombrefichero = urisplit[urisplit.Length - 1];
                        var descricionoferta = elem.SelectSingleNode("description").InnerText;

                        var descr = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombrefichero;
                        refProducto.extraArray[indiceOfertas] = new GUIContent(descricionoferta, null, descr);

                        GameObject itemOferta = (GameObject)Instantiate(Resources.Load("ofertaPrefab"));
                        itemOferta.GetComponent<cItem>().valores(refProducto, null, descricionoferta, string.Empty, indiceOfertas);
                        itemOferta.transform.parent = refProducto.ContenidoExtras.transform;
                        itemOferta.transform.localScale = new Vector3(1, 1, 1);
                        indiceOfertas++;
                        indiceProductosEnOferta++;

                    }

                }


                //Reproducción automática del video
                if (_doc.SelectSingleNode("result/field_ficha_autovideo/und/item") != null)
                {
                    // Only the first autoplay item is read here, while the JSON branch checks
                    // every item.
                    var playvalue = _doc.SelectSingleNode("result/field_ficha_autovideo/und/item/value").InnerText;
                    if (playvalue == "1")
                    {
                        refProducto.reproducirVideoAuto = true;
                    }

                }


                //Gestion del premio.
                if (_doc.SelectSingleNode("result/field_ficha_num_premios/und/item") != null)
                {
                    //Hay premios, primero de todo verificamos que dependiendo de los hits ofrecemos uno
                    int numpremios = 0;
                    int numveces = 0;
                    int hits = 0;
                    // ofrecePremio is raised on the field's presence alone, as in the JSON branch.
                    refProducto.ofrecePremio = true;
                    // Only the first prize-count item is read; int.Parse throws on non-numeric
                    // text.
                    var str_numpremios = _doc.SelectSingleNode("result/field_ficha_num_premios/und/item/value").InnerText;
                    numpremios = int.Parse(str_numpremios);
                    
                    if (_doc.SelectSingleNode("result/field_ficha_num_veces/und/item") != null)
                    {
                        var str_numveces = _doc.SelectSingleNode("result/field_ficha_num_veces/und/item/value").InnerText;
                        // A missing visit field leaves numveces at 0, which makes the prize test
                        // below fail.
                        numveces = int.Parse(str_numveces);
                    }

                    if (_doc.SelectSingleNode("result/field_ficha_hits/und/item") != null)
                    {
                        var str_hits = _doc.SelectSingleNode("result/field_ficha_hits/und/item/value").InnerText;
                        hits = int.Parse(str_hits);
                    }

                    //Comprobamos que se cumpla el número de premios para otorgar uno.
                    if (numveces > 0 && (hits <= (numpremios * numveces)) && (hits % numveces == 0))
                    {
                        // Prize files are handled as in the JSON branch: skipped when already
                        // stored, otherwise saved under a premio_ name.
                        if (_doc.SelectSingleNode("result/field_ficha_premio/und/item") != null)
                        {
                            foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_premio/und/item"))
                            {
                                var uri = elem.SelectSingleNode("uri").InnerText;
                                var urisplit = uri.Split('/');
                                var nombrefichero = urisplit[urisplit.Length - 1];
                                if (HaConseguidoEstePremio(nombrefichero) == false)
                                {
                                    //Solo descargamos el premio si no lo posee todavia.
                                    var urlpremio = refMainAPlicacion.webServiceDatosUrl + "sites/default/files/" + nombrefichero;
                                    // The saved name uses the item's filename element, while the
                                    // already-owned check above used the uri's last segment.
                                    StartCoroutine(guardarImagen(urlpremio, "premio_" + (hits / numveces) + "_" + elem.SelectSingleNode("filename").InnerText));
                                    refProducto.hayPremio = true;
                                }

                            }
                        }
                    }
                }


                //Gestion de encuestas.
                if (_doc.SelectSingleNode("result/field_ficha_encuesta/und/item") != null)
                {
                    // The flag is raised first and cleared again if any item is malformed.
                    refProducto.hayEncuesta = true;
                    int indiceExcuestasArray = 0;
                    // Array slots are written by the well-formed-item index, which advances only
                    // for well-formed items.
                    refProducto.encuestaArray = new GUIContent[_doc.SelectNodes("result/field_ficha_encuesta/und/item").Count];
                    foreach (XmlElement elem in _doc.SelectNodes("result/field_ficha_encuesta/und/item"))
                    {
                        string descr = elem.SelectSingleNode("value").InnerText;
                        refProducto.encuestaArray[indiceExcuestasArray] = new GUIContent(indiceExcuestasArray.ToString(), null, descr);


                            int indiceStartPreguntas = descr.IndexOf("(");
                            int indiceEndPreguntas = descr.IndexOf(")");

                        // Same rule as the JSON branch: the question must be non-empty and a ")"
                        // must be present.
                        if ((indiceStartPreguntas > 0) && (indiceEndPreguntas > 0))
                        {
                            string strPregutaEncuesta = descr.Substring(0, indiceStartPreguntas);
                            string strRespuestas = descr.Substring(indiceStartPreguntas + 1, indiceEndPreguntas - (indiceStartPreguntas + 1));

                        string[] arrayRespuesta = strRespuestas.Split(';');

                        GameObject LabelPreguntaEncuesta = (GameObject)Instantiate(Resources.Load("aLabelPreguntaEncuestaPrebab"));
                            LabelPreguntaEncuesta.name = "ContenidoRespuestas" + indiceExcuestasArray;
                            Transform etiqueta = LabelPreguntaEncuesta.transform.FindChild("Etiqueta");
                            etiqueta.GetComponent<UILabel>().text = strPregutaEncuesta;



                            LabelPreguntaEncuesta.transform.parent = refProducto.ContenidoRespuestasEncuestas.transform;
                        LabelPreguntaEncuesta.transform.localScale = new Vector3(1, 1, 1);
                        LabelPreguntaEncuesta.transform.localPosition = new Vector3(0, 0, 0);

                        GameObject ContenidoRespuestas = (GameObject)Instantiate(Resources.Load("ContenidoRespuestasPrefab"));
                        ContenidoRespuestas.transform.parent = LabelPreguntaEncuesta.transform;
                        ContenidoRespuestas.transform.localScale = new Vector3(1, 1, 1);
                        ContenidoRespuestas.transform.localPosition = new Vector3(0, 0, 0);

                        // Answer prefabs go under the "Caja" child of the answers container.
                        Transform hijo = ContenidoRespuestas.transform.FindChild("Caja");

                        int IndiceRespueta = 0;

                        foreach (string Respuesta in arrayRespuesta)
                        {


                            GameObject encuesta = (GameObject)Instantiate(Resources.Load("encuestaPrefab"));
                            encuesta.GetComponent<cItem>().valores(refProducto, null, Respuesta, string.Empty, IndiceRespueta);
                          encuesta.GetComponent<cItem>().mantenerPosicion = true;
                            encuesta.GetComponent<cItem>().columnaItem = 1; //Siempre se alineas a la izquierda
                            encuesta.transform.parent = hijo;
                            encuesta.transform.localScale = new Vector3(1, 1, 1);

                            IndiceRespueta++;
                        }

                        // Each question object starts inactive.
                        LabelPreguntaEncuesta.SetActive(false);

                        indiceExcuestasArray++;


                        }
                        else
                        {
                            // One malformed item turns the survey off for the whole product.
                            refProducto.hayEncuesta = false;
                        }
                    
                    }
                }

                if (_doc.SelectSingleNode("result/field_ficha_telefono/und/item") != null)
                {
                    // Only the first phone item is read here, while the JSON branch keeps the last
                    // one.
                    refProducto.telefono = _doc.SelectSingleNode("result/field_ficha_telefono/und/item/value").InnerText;
                    refProducto.hayTelefono = true;
                    
                }
            }


            // The plain shader is set here directly, because after the mode change below Update no
            // longer handles the camera plane.
            refProducto.planoDeCamara.renderer.material.shader = Shader.Find("Unlit/Transparent");
            refProducto.UILabeletiquetaNombre.text = nombreProducto;
            refProducto.DescripcionInfo.text = descripcionProducto;
            // repositionNow asks the NGUI grid to lay out its children again; images added later
            // by their own downloads arrive after this call.
            refProducto.ContenidoImagen.GetComponent<UIGrid>().repositionNow = true;
            // Clearing the info flag ends the search state started in uploadJpg.
            estadoBuscadoInfo = false;
            // Switching the screen mode is what takes the view out of photo mode.
            refMainAPlicacion.modoPantalla = estadoPantalla.Producto;
            refProducto.muestraInfo = true;
            
            //Comprueba si esta activado el Splash, y oculta al descargar los datos.
             if (refMainAPlicacion.modoAyuda) 
             {
              // The splash is hidden only when help mode is on.
              refMainAPlicacion.MiembroSplash.SetActive(false);
             }

            //Creación del mapa
            refGoogleMap.cargarMapa();

            Response = null;
            www = null;

            // The extras, video, marker and button grids are repositioned after all their prefabs
            // were spawned above.
            refProducto.ContenidoExtras.GetComponent<UIGrid>().repositionNow = true;

            refProducto.ContenidoVideo.GetComponent<UIGrid>().repositionNow = true;

            refProducto.ContenidoMarkers.GetComponent<UIGrid>().repositionNow = true;

            refProducto.ContenidoGridBotones.GetComponent<UIGrid>().repositionNow = true;


            //Enviar analitics.
            if ( nombreProducto != string.Empty)
            {  
                // Analytics gets a view only when a title was read.
                EasyAnalytics.Instance.sendView(nombreProducto);
            }
            
         }



    }

   
    /// <summary>
    /// Sends survey answers as a GET to encuesta.php. The answers string is appended right after
    /// the IdImagen value, so it must start with its own "&amp;name=value" pairs. Errors are only
    /// logged, and the caller gets no result.
    /// </summary>
    public IEnumerator metodoSubirEncuentas(string idImagen, string cadenaRespuetas)
    {
        // Only spaces are escaped; for example "&r1=muy bien" becomes "&r1=muy%20bien", while
        // other reserved characters pass through unchanged.
        cadenaRespuetas = cadenaRespuetas.Replace(" ", "%20");

        string b_url = refMainAPlicacion.webServiceDatosUrl + "encuesta.php?IdImagen=" + idImagen + cadenaRespuetas;


        WWW www = new WWW(b_url);
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
     }


    //si es json
    public static bool IsJson(string input)
    {
        // Only the trimmed first and last characters are checked. For example " {\"a\":1} " counts
        // as JSON, while "<result>...</result>" does not and goes to the XML parser.
        input = input.Trim();
        return input.StartsWith("{") && input.EndsWith("}")
               || input.StartsWith("[") && input.EndsWith("]");
    }

    //Pasa de string a byte.
    static byte[] GetBytes(string str)
    {
        // Copies the raw UTF-16 code units, two bytes per char, in the machine's byte order. For
        // example "AB" becomes 4 bytes, 41 00 42 00 on a little-endian machine.
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }
    
    

    

    	


    /// <summary>
    /// Downloads one gallery image, resamples it to 512 by 512 with ScaleTexture and spawns a
    /// gallery item whose box keeps the original aspect ratio. Position 0 also fills the central
    /// image and its caption.
    /// </summary>
    private IEnumerator loadImageUrlContent(String b_url, GUIContent wwwGUIContent, int indice)
    {
       
        WWW www = new WWW(b_url);
       
        yield return www;

        if (www.error != null)
        {
            Debug.Log(b_url);
            Debug.Log(www.error);
        }
        else
        {
            
            Texture2D texturaDescargada = www.texture;
            // Resampling stretches the image to a fixed square, so the original width and height
            // are saved before the source is destroyed and used below to size the box.
            Texture2D newTexture = ScaleTexture(texturaDescargada, 512, 512);
            float newTextureWidth = texturaDescargada.width;
            float newTextureHeight = texturaDescargada.height;
            // The downloaded texture is released here; only the resampled copy is used from now
            // on.
            Destroy(texturaDescargada);

            
            
        www = null;

            GameObject imagenes;
            // The first item comes from imagenPrefab, and later ones are clones of the gallery's
            // first child, so they copy that child's current state.
            if (refProducto.ContenidoImagen.transform.GetChildCount() == 0)
            {
                //Cargo el objeto NGUI de la galeria de imagenes.             
                imagenes = (GameObject)Instantiate(Resources.Load("imagenPrefab"));
            }
            else
            {
                //Copio el objeto NGUI que ya esta en la galeria.  
                imagenes = (GameObject)Instantiate(refProducto.ContenidoImagen.transform.GetChild(0).gameObject);
            }
            imagenes.transform.parent = refProducto.ContenidoImagen.transform;
            imagenes.transform.localScale = new Vector3(1, 1, 1);
            float h = 100f;
            float w = 100f;

            //Escalo las imagenes en la galeria de imagenes, en proporcion pero con mayor peso el ancho.
            if (newTextureWidth > newTextureHeight)
            {
                w = (newTextureWidth / newTextureHeight) * 100;
            }
            else
            {
                h = (newTextureHeight / newTextureWidth) * 100;
            }
            imagenes.transform.Find("Imagen").GetComponent<UITexture>().height = (int)h;
            imagenes.transform.Find("Imagen").GetComponent<UITexture>().width = (int)w;

            // The image title in the tooltip is passed on to the item as its text.
            imagenes.GetComponent<cItem>().valores(refProducto, newTexture, wwwGUIContent.tooltip, string.Empty, indice);


            // Position 0 is chosen by list order, not by which download finishes first.
            if (indice == 0)
            {

                refProducto.texImagenCentralNGUI.mainTexture = newTexture;
                refProducto.texImagenCentralNGUI.height = (int)h;
                refProducto.texImagenCentralNGUI.width = (int)w;
                //La primera imagen se escribe en el central y da la altura y ancho del objeto.
                refProducto.UILabelImagenCentral.text = wwwGUIContent.tooltip;




            }


            newTexture = null;
            

        }
        

    }


    private IEnumerator loadPremioUrlContent(string b_url, GUIContent wwwGUIContent, int indice)
    {
        WWW www = new WWW(b_url);

        yield return www;

        if (www.error != null)
        {
            Debug.Log(b_url);
            Debug.Log(www.error);
        }
        else
        {
            Texture2D texturaPremio = www.texture;
            // GUIContent is a reference type, so this also updates the entry held in
            // refProducto.premioArray.
            wwwGUIContent.image = texturaPremio;


            if (indice == 0)
            {
                refProducto.texPremioCentralNGUI.mainTexture = texturaPremio;
                refProducto.UILabelPremioCentral.text = wwwGUIContent.tooltip;
            }

            GameObject premios = (GameObject)Instantiate(Resources.Load("imagenPrefab"));
            premios.GetComponent<cItem>().valores(refProducto, texturaPremio, wwwGUIContent.tooltip, string.Empty, indice);
            premios.transform.parent = refProducto.ContenidoPremio.transform;
            premios.transform.localScale = new Vector3(1, 1, 1);

            float h = 100f;
            float w = 100f;

            //Escalo las imagenes en la galeria de imagenes, en proporcion pero con mayor peso el ancho.
            if (texturaPremio.width > texturaPremio.height)
            {
                // The float casts prevent integer division; for example 300 / 200 would give 1 as
                // integers, while as floats it gives 1.5 and a width of 150.
                w = ((float)texturaPremio.width / (float)texturaPremio.height) * 100;
            }
            else
            {
                h = ((float)texturaPremio.height / (float)texturaPremio.width) * 100;
            }
            premios.transform.Find("Imagen").GetComponent<UITexture>().height = (int)h;
            premios.transform.Find("Imagen").GetComponent<UITexture>().width = (int)w;


        }
        www = null;

    }
    
    
    ////////////////
    //Guarda una imagen de manera asyncronica corrutina
    private IEnumerator guardarImagen(string url, string nombreFichero)
    {
        //Creamos la dirección de la imagen del premio.
        string carpetaBase = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // GetFullPath resolves any ".." segments in the name, so the check below compares the real
        // target with the data folder plus a separator; a name that climbs above the folder fails.
        string pathFichero = Path.GetFullPath(Application.persistentDataPath + "/" + nombreFichero);

        //El fichero del premio debe quedar dentro de la carpeta de datos.
        if (!pathFichero.StartsWith(carpetaBase + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            // A rejected name is logged and nothing is downloaded or written.
            Debug.Log("Nombre de fichero de premio no valido: " + nombreFichero);
            yield break;
        }

            //Consulta en el servidor la imagen del premio (para actualizarlos).
            WWW www = new WWW(url);
            //Espera hasta que termina de descargarla
            yield return www;

            // check for errors
            if (www.error == null)
            {
            }
            else
            {
                // On a download error nothing is written, because the write that follows needs
                // error to be null. A successful write replaces any file with the same name.
                Debug.Log("WWW Error: " + www.error);
            }

            //Guarda el fichero si consigue descargarlo completamente
            if (www.isDone && www.error == null) File.WriteAllBytes(pathFichero, www.bytes);
        
    }

    /// <summary>
    /// Lists the persistent data folder in two passes: the first counts names containing "premio"
    /// to size premioArray, and the second fills it and starts one loadPremioUrlContent per file.
    /// Any file whose name contains "premio" is included. All work runs before the single yield.
    /// </summary>
    public IEnumerator HayPremiosAcumulados()
    {
        string directoryPath = Application.persistentDataPath;
        int indicePremioArray = 0;
        int numPremiosEncontrados = 0;

        try
        {
            List<string> fileNames = new List<string>(Directory.GetFiles(directoryPath));
            for (int i = 0; i < fileNames.Count; i++)
            {
                // Paths are cut down to bare file names, so the substring tests look only at the
                // name.
                fileNames[i] = Path.GetFileName(fileNames[i]);
                if (fileNames[i].Contains("premio"))
                {
                    numPremiosEncontrados = numPremiosEncontrados + 1;

                }
            }

            // The array is replaced on each scan, discarding entries from earlier scans.
            refProducto.premioArray = new GUIContent[numPremiosEncontrados];

            for (int i = 0; i < fileNames.Count; i++)
            {
                if (fileNames[i].Contains("premio"))
                {
                    // The caption is the name up to its first dot, for example "premio_2_copa.png"
                    // gives "premio_2_copa". A matching name with no dot makes Substring throw
                    // ArgumentOutOfRangeException, which the ArgumentException handler catches,
                    // ending the scan at that file.
                    var descricionimagen = fileNames[i].Substring(0, fileNames[i].IndexOf("."));
                    var nombreimagen = directoryPath + "/" + fileNames[i];
                    // Text holds the full file path and tooltip holds the caption; the loader
                    // takes the tooltip as its label.
                    refProducto.premioArray[indicePremioArray] = new GUIContent(nombreimagen, null, descricionimagen);
                    StartCoroutine(loadPremioUrlContent("file://" + directoryPath + "/" + fileNames[i], refProducto.premioArray[indicePremioArray], indicePremioArray));
                    indicePremioArray++;
                }

            }

            // With no saved prizes, numPremios and hayPremiosAcumulados keep their earlier values.
            if (numPremiosEncontrados > 0)
            {
                refProducto.numPremios = numPremiosEncontrados;
                refProducto.hayPremiosAcumulados = true;
            }





        }
        catch (UnauthorizedAccessException UAEx)
        {
            // File-system errors are only logged, and the coroutine still reaches its yield.
            Debug.Log("ERROR HayPremiosAcumulados: " + UAEx.Message);
        }
        catch (PathTooLongException PathEx)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + PathEx.Message);
        }
        catch (DirectoryNotFoundException DirNfEx)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + DirNfEx.Message);
        }
        catch (ArgumentException aEX)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + aEX.Message);
        }
        yield return null;

    }


    /// <summary>
    /// Returns true as soon as any file name in the persistent data folder contains the given text,
    /// for example "copa.png" matches "premio_2_copa.png". Listing errors are logged and give
    /// false.
    /// </summary>
    public bool HaConseguidoEstePremio(string nombrePremio)
    {
        string directoryPath = Application.persistentDataPath;

        try
        {
            // Each call lists the whole folder again; nothing is cached between calls.
            List<string> fileNames = new List<string>(Directory.GetFiles(directoryPath));
            for (int i = 0; i < fileNames.Count; i++)
            {
                fileNames[i] = Path.GetFileName(fileNames[i]);
                if (fileNames[i].Contains(nombrePremio))
                {
                    return true;

                }
            }
        }
        catch (UnauthorizedAccessException UAEx)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + UAEx.Message);
        }
        catch (PathTooLongException PathEx)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + PathEx.Message);
        }
        catch (DirectoryNotFoundException DirNfEx)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + DirNfEx.Message);
        }
        catch (ArgumentException aEX)
        {
            Debug.Log("ERROR HayPremiosAcumulados: " + aEX.Message);
        }

        // Reached when no name matched or when listing the folder threw one of the caught
        // exceptions.
        return false;

    }



    /// <summary>
    /// Resamples the source to the target size by bilinear sampling at evenly spaced points; the
    /// aspect ratio is not kept. The result has mipmaps and the source's format.
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // The two factors cancel to 1 / targetWidth, and the same holds for incY with the height,
        // giving normalized steps in the source.
        float incX = ((float)1 / source.width) * ((float)source.width / targetWidth);
        float incY = ((float)1 / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            // Pixel px maps to column px % targetWidth and row px / targetWidth. For example with
            // a width of 512, px 1030 is column 6, row 2, sampled at u 6/512 and v 2/512.
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        // Apply uploads the new pixels to the GPU and, by default, rebuilds the mip levels.
        result.Apply();
        return result;
    }


}
