/*
 * Seven product sections, from Informacion at 0 through Encuesta at 6.
 */
using UnityEngine;

public enum estadoProducto
{
	Informacion,Imagenes,Videos,Geo,Extras,Premio,Encuesta
};
