using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class GoogleMapLocation {
	public string address;
	public float latitude;
	public float longitude;
}

[System.Serializable]
public class GoogleMapMarker {
	public enum GoogleMapMarkerSize {Tiny, Small, Mid};
	public GoogleMapMarkerSize size;
	public GoogleMapColor color;
	public string label;
	public GoogleMapLocation[] locations;
}

[System.Serializable]
public class GoogleMapPath {
	public int weight = 5;
	public GoogleMapColor color;
	public bool fill;
	public GoogleMapColor fillColor;
	public GoogleMapLocation[] locations;
	
}

public class GoogleMap2 : MonoBehaviour {

	public MainAplicacion2 refMainAPlicacion;
	public Producto2 refProducto;

	public enum MapType {RoadMap, Satellite, Terrain, Hybrid};
	public GoogleMapLocation centerLocation; //Indica las coordenadas de centro del mapa
	public int poiToCenter = -1; // Indica si se debe centrar el mapa en un punto, el índice indica el punto
	public MapType mapType; //Tipo de mapa a utilizar
	public int zoom = 15; //Nivel de zoom
	public bool autoLocateCenter = true; //Indica si se calcula la localización del centro
	public int size = 512;
	public int sizew = 569;
	public int sizeh = 380;
	public bool doubleResolution; //Indica si se debe usar doble resolución
	public bool loadOnStart = true;
	public GoogleMapMarker[] markers; // Lista de marcadores a mostrar en el mapa
	public GoogleMapPath[] paths;// Lista de Paths a mostrar en el mapa
	
	/// <summary>
	/// Overrides whatever zoom and poiToCenter were set in the inspector.
	/// </summary>
	void Start() {
		zoom = 15;
		poiToCenter = -1;
	}

	public void cargarMapa () {

		// Kept false while the request runs, and set true only on a successful download, so the
		// zoom buttons wait for a loaded map.
		refProducto.mapaCargado = false;
		//Inicializamos el centro del mapa por defecto en Valencia
		centerLocation = new GoogleMapLocation();
		centerLocation.address = string.Empty;
		centerLocation.latitude = 39.46f;
		centerLocation.longitude = -0.37f;
		//Obtenemos las coordenadas de GPS.
		if (Input.location.status == LocationServiceStatus.Running) {
			centerLocation.latitude = Input.location.lastData.latitude;
			centerLocation.longitude = Input.location.lastData.longitude;
		}
		//Cargamos y operamos los parámetros del propio mapa
		StartCoroutine(_Refresh());

	}

	//Método que reinicia el mapa
	public void Refresh () {
		// markers and paths must be assigned, even if empty, or Length throws.
		if (autoLocateCenter && markers.Length == 0 && paths.Length == 0) {
			Debug.LogError ("Auto Center will only work if paths or markers are used.");
		}
		StartCoroutine(_Refresh());
	}

	//Función que obtiene todos los parámetros personalizables del mapa y realiza la petición de los mismos
	IEnumerator _Refresh () {
				
		bool usingSensor = false;
		string url = "http://maps.googleapis.com/maps/api/staticmap";
		string qs = string.Empty;
		
		//comprobamos si el GPS está habilitado
		if (Input.location.isEnabledByUser) {

			if(Input.location.status == LocationServiceStatus.Stopped)
			{
				Input.location.Start ();
			}

			usingSensor = true;
			centerLocation.latitude = Input.location.lastData.latitude;
			centerLocation.longitude = Input.location.lastData.longitude;
			qs += "center=" + WWW.UnEscapeURL (string.Format("{0},{1}", centerLocation.latitude, centerLocation.longitude));

			//Mostramos información de Debug en caso de no conectarse
			if(Input.location.status == LocationServiceStatus.Failed)
			{
				print ("Unable to determine device location");
				usingSensor = false;
				// Clearing qs lets the fallback branch below build the center, so it is not added
				// twice.
				qs = string.Empty;
			}
		}
		//Comprobamos los parámetros del centro del mapa
		if(!usingSensor) {
			if (centerLocation.address != string.Empty) {
				qs += "center=" + WWW.UnEscapeURL (centerLocation.address);
			}
			else {
				qs += "center=" + WWW.UnEscapeURL(string.Format("{0},{1}", centerLocation.latitude, centerLocation.longitude));
			}
		}

		//Comprobamos si hay un scroll en el mapa, en caso afirmativo hay que cambiar el centro del mismo
		if (refProducto.scrollMap != Vector2.zero)
		{
			// This replaces qs rather than appending, because so far it holds only the center. It
			// must stay before zoom and the other parameters are appended.
			qs = "center=" + WWW.UnEscapeURL(string.Format("{0},{1}", (centerLocation.latitude + refProducto.scrollMap.x), (centerLocation.longitude - refProducto.scrollMap.y)));
		}
		//Comprobamos si un marcador tiene que ser centrado
		if (poiToCenter >= 0) {
			qs = "center=" + WWW.UnEscapeURL(string.Format("{0},{1}", markers[poiToCenter].locations[0].latitude, markers[poiToCenter].locations[0].longitude));
			if (refProducto.scrollMap != Vector2.zero)
			{
				qs = "center=" + WWW.UnEscapeURL(string.Format("{0},{1}", (markers[poiToCenter].locations[0].latitude + refProducto.scrollMap.x), (markers[poiToCenter].locations[0].longitude - refProducto.scrollMap.y)));
			}
			//Creación del path dependiendo del punto al que se ha de ir.
			paths = new GoogleMapPath[1];
			paths [0] = new GoogleMapPath();
			paths [0].color = markers[poiToCenter].color;
			paths [0].locations = new GoogleMapLocation[2];
			paths [0].locations [0] = new GoogleMapLocation();
			if(usingSensor) {
				paths [0].locations [0].address = string.Empty;
			}
			else {
				paths [0].locations [0].address = centerLocation.address;
			}

			paths[0].locations [0].latitude = centerLocation.latitude;
			paths[0].locations [0].longitude = centerLocation.longitude;
			paths[0].locations [1] = new GoogleMapLocation();
			paths[0].locations [1].address = string.Empty;
			paths[0].locations [1].latitude = markers[poiToCenter].locations[0].latitude;
			paths[0].locations [1].longitude = markers[poiToCenter].locations[0].longitude;

			//Calculamos la distancia en km
			refProducto.distancia = CalcDistance(centerLocation.longitude, centerLocation.latitude, markers[poiToCenter].locations[0].longitude, markers[poiToCenter].locations[0].latitude) + " Kms";
		}
		//Obtenemos más datos del mapa
		qs += "&zoom=" + zoom.ToString();
		qs += "&format=jpg";
		qs += "&size=" + WWW.UnEscapeURL(string.Format("{0}x{1}", sizew, sizeh));
		// With scale 2 the image has twice the requested pixels. The stretch setup below reads the
		// real texture size.
		qs += "&scale=" + (doubleResolution ? "2" : "1");
		qs += "&maptype=" + mapType.ToString().ToLower();
		qs += "&sensor=" + (usingSensor ? "true" : "false");

		//Obtenemos más datos de los marcadores.
		if (markers != null) {
			foreach (GoogleMapMarker marker in markers) {
				qs += "&markers=" + string.Format ("size:{0}|color:{1}|label:{2}", marker.size.ToString().ToLower(), marker.color, marker.label);
				foreach (GoogleMapLocation location in marker.locations) {
					if(location.address != string.Empty) {
						qs += "|" + WWW.UnEscapeURL(location.address);	
					}
					else {
						qs += "|" + WWW.UnEscapeURL(string.Format("{0},{1}", location.latitude, location.longitude ));
					}
				}
			}
		}
		//En caso de estar en uso el GPS comprobamos la localización
		if (usingSensor) {
			GoogleMapMarker[] markers2 = new GoogleMapMarker[1];
			markers2 [0] = new GoogleMapMarker();
			markers2 [0].color = GoogleMapColor.green;
			markers2 [0].size = GoogleMapMarker.GoogleMapMarkerSize.Mid;
			markers2 [0].label = string.Empty;
			markers2 [0].locations = new GoogleMapLocation[1];
			markers2 [0].locations [0] = new GoogleMapLocation();
			markers2 [0].locations [0].address = string.Empty;
			markers2 [0].locations [0].latitude = centerLocation.latitude;
			markers2 [0].locations [0].longitude = centerLocation.longitude;
			foreach (GoogleMapMarker marker in markers2) {
				// The icon URL has its own & and | pre-escaped as %26 and %7C, so they stay inside
				// this one markers parameter instead of splitting the outer query or the marker
				// style.
				qs += "&markers=icon:http://chart.apis.google.com/chart?chst=d_map_pin_icon%26chld=glyphish_walk%257CFFFFCC%7C" ;
				foreach (GoogleMapLocation location in marker.locations) {
					
					if (location.address != string.Empty) {
						// No "|" is added here because the icon prefix above already ends with an
						// escaped separator.
						qs += WWW.UnEscapeURL (location.address);
					}
					else {
						qs += WWW.UnEscapeURL (string.Format ("{0},{1}", location.latitude, location.longitude));
					}
				}
			}
		}
		// Modificamos el GET del path
		foreach (GoogleMapPath path in paths) {
			qs += "&path=" + string.Format("weight:{0}|color:{1}", path.weight, path.color);
			if(path.fill) {
				qs += "|fillcolor:" + path.fillColor;
			}
			foreach (GoogleMapLocation location in path.locations) {
				if(location.address != string.Empty) {
					qs += "|" + WWW.UnEscapeURL(location.address);
				}
				else {
					qs += "|" + WWW.UnEscapeURL(string.Format("{0},{1}", location.latitude, location.longitude ));
				}
			}
		}
		//Necesario para que se muestre el mapa en el editor y en el dispositivo
		qs += "&key=" + "YOUR_API_KEY";

		//Mostramos el Spinner de carga
		refProducto.Spinner.SetActive (true);
		//Petición verdadera del mapa
		WWW req = new WWW(url + "?" + qs);
		yield return req;
		if(req.error != null) {
			//Mostramos información en caso de error.
			Debug.Log (req.error);
			refProducto.Spinner.SetActive (false);
		}
		else {
			while(!req.isDone) {
				yield return new WaitForSeconds(0.1f);
			}

			//Desmostramos el Spinner de carga
			refProducto.Spinner.SetActive (false);
			//El mapa lo tenemos cargado, por tanto ya lo mostramos
			refProducto.texImagenMapaNGUI.mainTexture = req.texture;
			//Ajustamos el objeto imagen dependiendo de las dimensiones de la textura
			refProducto.texImagenMapaNGUI.gameObject.GetComponent<UIStretch>().initialSize = new Vector2(req.texture.width, req.texture.height);
			//Mapa cargado por tanto habilitamos los botones de Zoom que estaban a la espera
			refProducto.mapaCargado = true;
			//Liberamos memoria
			Resources.UnloadUnusedAssets(); 
			// Unloads the previous map texture now that mainTexture points to the new one.
			GC.Collect ();
		}
	}

	//Función que calcula la distancia a la que se encuentra el punto seleccionado del punto actual.
	public double CalcDistance(float lon1,  float lat1, float lon2, float lat2)
	{
		//Radio de la tierra en kilometros
		float fRadioHaversine = 6371;
		
		float fDiferenciaLatitud  = (lat2-lat1)*Mathf.Deg2Rad;
		float fDiferenciaLongitud = (lon2-lon1)*Mathf.Deg2Rad;
		
		// Latitudes are converted only after both differences are taken, since those differences
		// are already in radians.
		lat1 *= Mathf.Deg2Rad; 
		lat2 *= Mathf.Deg2Rad;
		
		//Calculo del seno y coseno de las 2 latitudes y 2 longitudes.
		float fFactorHaversine = Mathf.Sin(fDiferenciaLatitud/2)*Mathf.Sin(fDiferenciaLatitud/2)+
			Mathf.Sin(fDiferenciaLongitud/2)*Mathf.Sin(fDiferenciaLongitud/2)*
				Mathf.Cos(lat1)*Mathf.Cos(lat2);
		// The atan2 form stays stable when the factor is near 0 or 1, where an asin form loses
		// precision.
		float fDistanciaAngular	= 2* Mathf.Atan2(Mathf.Sqrt(fFactorHaversine), Mathf.Sqrt(1- fFactorHaversine));
		
		
		return Math.Round(fRadioHaversine * fDistanciaAngular, 1);
		
	}

}

public class ByteArray {

	private System.IO.MemoryStream stream;
	private System.IO.BinaryWriter writer;

	public ByteArray() {
		stream = new System.IO.MemoryStream();
		writer = new System.IO.BinaryWriter(stream);
	}

	public void writeByte(byte value) {
		writer.Write(value);
	}

	public byte[] GetAllBytes() {
		byte[] arr = new byte[this.stream.Length];
		this.stream.Position = 0;
		// Position ends at the stream end after this read, so later writes still append.
		this.stream.Read(arr, 0, arr.Length);
		return arr;
	}
}

class BitString
{
	public int len, val;
}
