/*
 * On Start, parses a fixed sample response with MiniJSON and prints the title plus the first "tid"
 * and "value" entries of two nested fields, to show how the nested dictionary and list structure
 * is walked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class TestJSON : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		testJson();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	private void testJson()
	{
		string response = "{\"vid\":\"20\",\"uid\":\"1\",\"title\":\"Jamon serrano\",\"log\":\"\",\"status\":\"1\",\"comment\":\"0\",\"promote\":\"0\",\"sticky\":\"0\",\"nid\":\"20\",\"type\":\"item\",\"language\":\"und\",\"created\":\"1371465579\",\"changed\":\"1371465579\",\"tnid\":\"0\",\"translate\":\"0\",\"revision_timestamp\":\"1371465579\",\"revision_uid\":\"1\",\"body\":[],\"field_item_categoria\":{\"und\":[{\"tid\":\"4\"}]},\"field_item_imagen\":{\"und\":[{\"fid\":\"18\",\"alt\":\"\",\"title\":\"\",\"width\":\"220\",\"height\":\"142\",\"uid\":\"1\",\"filename\":\"jamon.jpg\",\"uri\":\"public://jamon.jpg\",\"filemime\":\"image/jpeg\",\"filesize\":\"17279\",\"status\":\"1\",\"timestamp\":\"1371465579\"}]},\"field_item_imagen_64\":{\"und\":[{\"value\":\"imagen\"}]},\"name\":\"sistema\",\"picture\":\"0\",\"data\":\"b:0;\",\"path\":\"http://pruebas.example/visualsearch/node/20\"}";
		
		// MiniJSON returns objects as Dictionary<string, object> and arrays as lists, which is why
		// the casts to IDictionary and IList below work.
		var d = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		
		//debug
		print("nombreproducto " + d["title"]);
		
		var categorias = d["field_item_categoria"] as IDictionary;
        // The fields nest as field, then "und", then a list of objects. If a cast fails, "as"
        // yields null and the next index throws; an empty list throws on [0].
        var categoriasUnd = categorias["und"] as IList;
		
		//debug
		print("categorias['tid'][0]: "+((IDictionary)categoriasUnd[0])["tid"]);

		var imagen_64 = d["field_item_imagen_64"] as IDictionary;
        var imagen64Und = imagen_64["und"] as IList;
		
		//debug
		print("imagen_64['value'][0]: "+((IDictionary)imagen64Und[0])["value"]);
	}
}
