/*
 * Each frame fits this UITexture inside a reference sprite's area, shrunk by border and, in width
 * only, by padding, while keeping its aspect ratio, then centers it horizontally offset by minx.
 */
using UnityEngine;

public class cStrech : MonoBehaviour {

	public UISprite refenciaEspacio;
	private float anchomax, altomax;

	public float border = 0.9f;
	public float padding = 71f;
	public float minx = 260f;

	void Start () {
	}
	
	// Update is called once per frame

	void Update () {
		
		anchomax = refenciaEspacio.localSize.x;
		altomax = refenciaEspacio.localSize.y;
		
		float newWidth = gameObject.GetComponent<UITexture>().width;
		float newHeight = gameObject.GetComponent<UITexture>().height;
		
		
		anchomax *= border;
		altomax *= border;
		anchomax -= padding;
		
		// A wider image takes the full available width; e.g. 400x200 with anchomax 500 becomes
		// 500x250. Square images match neither branch and keep their size.
		if(newWidth > newHeight)	{
			float ratio = newHeight / newWidth;
			newWidth = anchomax;
			newHeight = anchomax * ratio;
		}
		
		if(newHeight > newWidth)
		{
			
			float ratio = newWidth / newHeight;
			
			newHeight = altomax;
			newWidth = altomax * ratio;
		}
		
		// Centers the image within the available width, then shifts it right by minx.
		float posx = ((anchomax - newWidth) / 2f) + minx;
				
		gameObject.GetComponent<UITexture>().width = (int)newWidth;
		gameObject.GetComponent<UITexture>().height = (int)newHeight;
		gameObject.transform.localPosition = new Vector3(posx, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
	}
}
