using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job, through the scene the start builds, the player's frames and typed commands.</summary>
public class TrabajosTests
{
	[Fact]
	public void ArranqueYSplash_MuestraAvisosEnElIdiomaDelSistemaYCompruebaLaConexion()
	{
		Entorno.Escena("es_ES.UTF-8", gps: false);
		Splash2 splash = Entorno.Buscar<Splash2>();
		Assert.Equal("Activa el GPS para ver dónde estás", splash.LabelGPS.text);
		Assert.True(splash.ContenidoGPS.activeSelf);
		Entorno.Hasta(() => splash.hayInternet);
		Entorno.Teclear("wait 0.1");
		Assert.False(splash.ContenidoConexion.activeSelf);
		Assert.Contains("EasyAnalytics.setStartSession(True)", Entorno.Salida.ToString());
		MainAplicacion2 main = Entorno.Buscar<MainAplicacion2>();
		Assert.True(main.MiembroSplash.activeSelf);
		Assert.False(main.MiembroProducto.activeSelf);
	}
}
