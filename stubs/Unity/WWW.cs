// Stand-in for the game engine's web requests (Unity 4 API: WWW and WWWForm) over HttpClient. It
// takes the http_proxy setting, which is how the app's fixed host names reach the servers'
// stand-in (stubs/Servidor) on this machine. file:// URLs read local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<string> campos = new List<string>();
		public void AddField(string nombre, string valor) { campos.Add(Uri.EscapeDataString(nombre) + "=" + Uri.EscapeDataString(valor)); }
		public void AddField(string nombre, int valor) { AddField(nombre, valor.ToString()); }
	}

	public class WWW
	{
		/// <summary>The proxy every request goes through; the http_proxy setting by default.</summary>
		public static string proxy = Environment.GetEnvironmentVariable("http_proxy");
		static HttpClient cliente;
		static string proxyCliente;

		public string url;
		Task tarea;
		byte[] datos = new byte[0];
		string mError;
		Texture2D mTextura;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm formulario)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				try { datos = File.ReadAllBytes(url.Substring(7)); }
				catch (Exception e) { mError = e.Message; }
				tarea = Task.CompletedTask;
				return;
			}
			HttpClient c = Cliente();
			tarea = Task.Run(async delegate ()
			{
				try
				{
					HttpResponseMessage r = formulario == null ? await c.GetAsync(url)
						: await c.PostAsync(url, new StringContent(string.Join("&", formulario.campos), Encoding.ASCII, "application/x-www-form-urlencoded"));
					datos = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { mError = e.Message; }
			});
		}

		static HttpClient Cliente()
		{
			lock (typeof(WWW))
			{
				if (cliente == null || proxyCliente != proxy)
				{
					HttpClientHandler h = new HttpClientHandler();
					h.UseProxy = !string.IsNullOrEmpty(proxy);
					if (h.UseProxy) h.Proxy = new WebProxy(proxy);
					cliente = new HttpClient(h);
					cliente.Timeout = TimeSpan.FromSeconds(100);
					proxyCliente = proxy;
				}
				return cliente;
			}
		}

		public bool isDone { get { return tarea.IsCompleted; } }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return datos; } }
		public string text { get { return Encoding.UTF8.GetString(datos).TrimStart('\uFEFF'); } }

		public Texture2D texture
		{
			get
			{
				// Unity makes a new Texture2D each time texture is read, but this stub decodes the
				// bytes once and returns that same texture on every later read.
				if (mTextura == null)
				{
					mTextura = new Texture2D(2, 2);
					mTextura.LoadImage(datos);
				}
				return mTextura;
			}
		}

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}
}
