/*
 * Snaps a vertically dragged panel to one of three stops: inicio stores the starting y, and focus,
 * called after it, compares the current y with that value and aims a SpringPanel at p1, p2 or p3.
 */
using UnityEngine;

public class cPanelDragable : MonoBehaviour {

	public GameObject p1, p2, p3;
	
	public float lastPos, actPos, dif;
	public float umbral;
	public int lastIndex = 2;
	
	public void inicio(GameObject emisor)	{
		lastPos = this.transform.localPosition.y;
	}
	
	public void focus(GameObject emisor)	{
		SpringPanel spring = GetComponent<SpringPanel>();
		actPos = this.transform.localPosition.y;
		
		dif = actPos-lastPos;
		
		int ind = lastIndex;
		
		if(Mathf.Abs(dif)>umbral)
		{
			// The sign of dif moves one stop at a time; e.g. dif -40 with umbral 20 from index 2
			// gives 1, always clamped to 1..3.
			ind = lastIndex + (int)(dif/Mathf.Abs(dif));
			
			if(ind<=1)
				ind = 1;
			if(ind>=3)
				ind = 3;
		}
		
		if(ind != lastIndex)
		{
			lastIndex = ind;
			if(lastIndex == 1)
				spring.target = p1.transform.localPosition;
			if(lastIndex == 2)
				spring.target = p2.transform.localPosition;
			if(lastIndex == 3)
				spring.target = p3.transform.localPosition;
		}
		
		
		spring.enabled  = true;
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	
	}
}
