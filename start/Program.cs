// The start: builds the scene (the engine would load it from a scene file) and hands standard
// input to the player, which runs frames and reads typed commands until quit or the input ends.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Escena.Construir();
		Reproductor.Ejecutar(Console.In);
	}
}
