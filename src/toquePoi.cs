using UnityEngine;

public class toquePoi : MonoBehaviour {
	public Producto2 refProducto;
	public int IdPoi = -1;
	
	// Use this for initialization
	void Start () {
		refProducto = GameObject.Find("Camera").GetComponent<Producto2>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Needs a collider; stores IdPoi as the marker selected on Producto2.
	/// </summary>
	void OnMouseDown()
	{
		print ("IdPoi: " + IdPoi);
		refProducto.currentMarker = IdPoi;
	}
}
