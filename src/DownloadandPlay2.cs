using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Downloads a product video into the data folder and plays it full screen from there. A download
/// error is logged and nothing plays.
/// </summary>
public class DownloadandPlay2 : MonoBehaviour {
	
	public IEnumerator PlayVideo(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null)
		{
			Debug.Log("Error al descargar el video " + url + ": " + www.error);
			yield break;
		}
		
		// The file keeps the name it has on the server.
		string pathFichero = Application.persistentDataPath + "/" + url.Substring(url.LastIndexOf('/') + 1);
		File.WriteAllBytes(pathFichero, www.bytes);
		www = null;
		
		Handheld.PlayFullScreenMovie("file://" + pathFichero, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
	}
}
