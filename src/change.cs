/*
 * An on-screen button cycles the renderer through the listed materials, its own appended at Start,
 * carrying the current main texture onto each newly applied material.
 */
using UnityEngine;
using System.Collections.Generic;

public class change : MonoBehaviour {

	public List<Material> mat;
	private int index = -1;
	
	void Start () {
		mat.Add(this.renderer.material);
	}
	
	void OnGUI()
	{
		if(GUILayout.Button("Cambio"))
		{
			Texture tempTex = this.renderer.material.GetTexture("_MainTex");
			if(mat.Count > index+1)
				index ++;
			else
				index = 0;
			
			this.renderer.material = mat[index];
			this.renderer.material.SetTexture("_MainTex",tempTex);
		}
	}
}
