/*
 * Three screen states valued 0 to 2: Splash, Foto and Producto.
 */
using UnityEngine;

public enum estadoPantalla
{
	Splash,Foto,Producto
}
