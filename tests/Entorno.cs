// Test helper: the servers' stand-in started once in the test process on a free loopback port,
// the WWW stand-in's proxy pointed at it, and a fresh scene, data folder and captured output for
// each test.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Entorno
{
	static Servidor.ServidorPruebas servidor;
	public static string Respuestas;
	static StringWriter texto;
	static TextWriter escritor;

	/// <summary>What the app and the server printed; the server writes from its own threads.</summary>
	public static string Salida { get { lock (escritor) return texto.ToString(); } }

	/// <summary>Builds the scene as the start does, with GPS at a place (or off) and a language.</summary>
	public static void Escena(string lang = "en_US.UTF-8", bool gps = true)
	{
		if (servidor == null)
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Respuestas = Path.Combine(Path.GetTempPath(), "respuestas-" + puerto + ".txt");
			servidor = Servidor.ServidorPruebas.Iniciar(puerto, null, Respuestas);
			WWW.proxy = "http://127.0.0.1:" + puerto;
		}
		Environment.SetEnvironmentVariable("LANG", lang);
		string datos = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("APP_DATOS", datos);
		texto = new StringWriter();
		escritor = TextWriter.Synchronized(texto);
		Console.SetOut(escritor);
		global::Escena.Construir();
		if (gps) Reproductor.Comando("gps 39.47 -0.37");
		Reproductor.Frame();
	}

	/// <summary>Typed commands, each followed by a frame.</summary>
	public static void Teclear(params string[] lineas)
	{
		foreach (string linea in lineas)
		{
			Reproductor.Comando(linea);
			Reproductor.Frame();
		}
	}

	/// <summary>Runs frames until the condition holds; fails after the time limit.</summary>
	public static void Hasta(Func<bool> condicion, float segundos = 10)
	{
		DateTime fin = DateTime.Now.AddSeconds(segundos);
		while (!condicion())
		{
			if (DateTime.Now > fin) Assert.Fail("timed out; output:\n" + Salida);
			Reproductor.Frame();
			System.Threading.Thread.Sleep(5);
		}
	}

	public static T Buscar<T>() where T : class
	{
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}

	/// <summary>A demo product through its button, until the product screen is filled.</summary>
	public static Producto2 Demo(string boton)
	{
		Teclear("click " + boton);
		Producto2 p = Buscar<Producto2>();
		Hasta(() => p.refMainAPlicacion.modoPantalla == estadoPantalla.Producto && p.mapaCargado && p.ContenidoImagen.transform.childCount == p.numImagenes);
		Reproductor.Frame();
		return p;
	}
}
