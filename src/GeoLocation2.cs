using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guidance view: one tappable object per map marker, placed around the camera in the direction of
/// the marker as seen from the device's GPS position.
/// </summary>
public class GeoLocation2 : MonoBehaviour {
	
	public GoogleMap2 refGoogleMap;
	// Parent of the point objects; it is shown only in geo mode.
	public Transform contenedorPois;
	public float distanciaPois = 10f;
	public bool poisCreados = false;
	
	private List<GameObject> pois = new List<GameObject>();
	
	public void creaPrefabdePois()
	{
		float latitud = Input.location.lastData.latitude;
		float longitud = Input.location.lastData.longitude;
		
		for (int i = 0; i < refGoogleMap.markers.Length; i++)
		{
			GoogleMapLocation destino = refGoogleMap.markers[i].locations[0];
			float rumbo = Rumbo(latitud, longitud, destino.latitude, destino.longitude);
			
			GameObject poi = (GameObject)Instantiate(Resources.Load("poiPrefab"));
			poi.name = "Poi" + i;
			poi.GetComponent<toquePoi>().IdPoi = i;
			if (poi.GetComponent<Collider>() == null) poi.AddComponent<BoxCollider>();
			poi.transform.parent = contenedorPois;
			// North is straight ahead (z) and east to the right (x).
			poi.transform.localPosition = new Vector3(Mathf.Sin(rumbo) * distanciaPois, 0f, Mathf.Cos(rumbo) * distanciaPois);
			pois.Add(poi);
		}
		poisCreados = true;
	}
	
	public void destruyePrefabdePois()
	{
		foreach (GameObject poi in pois)
		{
			Destroy(poi);
		}
		pois.Clear();
		poisCreados = false;
	}
	
	/// <summary>
	/// Initial bearing from the first point to the second, in radians clockwise from north.
	/// </summary>
	private float Rumbo(float lat1, float lon1, float lat2, float lon2)
	{
		lat1 *= Mathf.Deg2Rad;
		lat2 *= Mathf.Deg2Rad;
		float difLon = (lon2 - lon1) * Mathf.Deg2Rad;
		return Mathf.Atan2(Mathf.Sin(difLon) * Mathf.Cos(lat2), Mathf.Cos(lat1) * Mathf.Sin(lat2) - Mathf.Sin(lat1) * Mathf.Cos(lat2) * Mathf.Cos(difLon));
	}
}
