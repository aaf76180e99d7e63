/*
 * Forwards a tab click to the cInterfaz on "UI Root (2D)", found by polling each frame after
 * Start, and resets the product scroll bar to 0. Clicks before the lookup succeeds do nothing.
 */
using UnityEngine;
using System.Collections;
 
public class cTab : MonoBehaviour {
	private cInterfaz scriptPrincipal  ;	
	void Start () {
		StartCoroutine(obtenScript());
	}
	
	public IEnumerator obtenScript () {
		while( scriptPrincipal == null){
			GameObject scriptPrincipalobjGO = GameObject.Find("UI Root (2D)");
			if( scriptPrincipalobjGO != null){
				scriptPrincipal = scriptPrincipalobjGO.GetComponent<cInterfaz>();
			}
				yield return null;
			}

	}		
	
	void Update () {
	
	}
	
	
	public void lanzar(){		
		if(scriptPrincipal){
			scriptPrincipal.lanzar(gameObject);
			scriptPrincipal.scriptProducto.laScrollBar.value = 0;
		}	
	}
}
