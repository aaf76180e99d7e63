// Stand-in for the app's web servers (visual search service, REST content site, survey script,
// static map service, connectivity check), which cannot be had here.
// The app reaches it through an HTTP proxy setting, so requests arrive in absolute form for any
// host; routing looks only at the end of the path.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using StbImageWriteSharp;

namespace Servidor
{
    public class ServidorPruebas
    {
        // A 1x1 transparent GIF, the answer of the connectivity check.
        static readonly byte[] Gif = {
            0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x01, 0x00, 0x01, 0x00, 0x80, 0x00, 0x00, 0x00, 0x00, 0x00,
            0xFF, 0xFF, 0xFF, 0x21, 0xF9, 0x04, 0x01, 0x00, 0x00, 0x00, 0x00, 0x2C, 0x00, 0x00, 0x00, 0x00,
            0x01, 0x00, 0x01, 0x00, 0x00, 0x02, 0x02, 0x44, 0x01, 0x00, 0x3B };

        readonly HttpListener listener = new HttpListener();
        readonly object cerrojo = new object();
        public string CarpetaDatos { get; private set; }
        public string FicheroRespuestas { get; private set; }
        public int Puerto { get; private set; }

        /// <summary>Starts serving on http://+:puerto/ on background threads. Null folder/file take the defaults.</summary>
        public static ServidorPruebas Iniciar(int puerto, string carpetaDatos, string ficheroRespuestas)
        {
            var s = new ServidorPruebas();
            s.Puerto = puerto;
            s.CarpetaDatos = carpetaDatos ?? CarpetaDatosPorDefecto();
            s.FicheroRespuestas = ficheroRespuestas ?? Path.Combine(Path.GetTempPath(), "encuestas.txt");
            s.listener.Prefixes.Add("http://+:" + puerto + "/");
            s.listener.Start();
            var hilo = new Thread(s.Bucle) { IsBackground = true, Name = "Servidor" };
            hilo.Start();
            return s;
        }

        public void Detener()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        /// <summary>The datos folder next to this project: searched upwards from the program's folder, from the
        /// folder the project was built in, then from the current directory.</summary>
        public static string CarpetaDatosPorDefecto()
        {
            string proyecto = null;
            foreach (var a in typeof(ServidorPruebas).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
                if (((AssemblyMetadataAttribute)a).Key == "CarpetaProyecto") proyecto = ((AssemblyMetadataAttribute)a).Value;
            foreach (string inicio in new[] { AppContext.BaseDirectory, proyecto, Directory.GetCurrentDirectory() })
            {
                if (string.IsNullOrEmpty(inicio)) continue;
                for (var d = new DirectoryInfo(inicio); d != null; d = d.Parent)
                {
                    string a = Path.Combine(d.FullName, "datos");
                    if (Directory.Exists(Path.Combine(a, "nodes")) && File.Exists(Path.Combine(d.FullName, "Servidor.csproj"))) return a;
                    string b = Path.Combine(d.FullName, "stubs", "Servidor", "datos");
                    if (Directory.Exists(b)) return b;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "stubs", "Servidor", "datos");
        }

        void Bucle()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
            }
        }

        void Atender(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string ruta = req.Url.AbsolutePath;
            string query = req.Url.Query.TrimStart('?');
            string log;
            try
            {
                log = Responder(req, ruta, query, ctx.Response);
            }
            catch (Exception e)
            {
                log = "500 " + e.GetType().Name + ": " + e.Message;
                try { Enviar(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes("error")); } catch (Exception) { }
            }
            Console.WriteLine(req.HttpMethod + " " + req.Url.Host + ruta + " -> " + log);
        }

        string Responder(HttpListenerRequest req, string ruta, string query, HttpListenerResponse res)
        {
            if (ruta.EndsWith("/consultarArbolString") && req.HttpMethod == "POST")
            {
                string cuerpo;
                using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) cuerpo = r.ReadToEnd();
                string buffer = Campo(cuerpo, "buffer");
                // Base64 has no spaces: a space here was a '+' sent unescaped.
                byte[] jpeg;
                try { jpeg = Convert.FromBase64String((buffer ?? "").Replace(' ', '+')); }
                catch (FormatException) { jpeg = new byte[0]; } // unreadable: no match
                Comparador.Resultado m = Comparador.Buscar(jpeg, Path.Combine(CarpetaDatos, "nodes"));
                string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + m.Id + "</string>";
                Enviar(res, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
                return "200 " + m.Id + " (photo " + Campo(cuerpo, "ancho") + "x" + Campo(cuerpo, "alto") + ", " + jpeg.Length
                    + " bytes; closest " + m.Cercano + " at distance " + m.Distancia.ToString("0.000") + ")";
            }
            int i = ruta.LastIndexOf("/rest/node/", StringComparison.Ordinal);
            if (i >= 0 && req.HttpMethod == "GET")
            {
                string id = ruta.Substring(i + 11);
                if (id.Length > 0 && id.Length < 12 && IsDigits(id))
                {
                    foreach (var (ext, tipo) in new[] { (".json", "application/json"), (".xml", "application/xml") })
                    {
                        string f = Path.Combine(CarpetaDatos, "nodes", id + ext);
                        if (File.Exists(f)) { Enviar(res, 200, tipo + "; charset=utf-8", File.ReadAllBytes(f)); return "200 nodes/" + id + ext; }
                    }
                }
                return NoEncontrado(res);
            }
            i = ruta.LastIndexOf("/sites/default/files/", StringComparison.Ordinal);
            if (i >= 0 && req.HttpMethod == "GET")
            {
                string nombre = Uri.UnescapeDataString(ruta.Substring(i + 21));
                string f = Path.Combine(CarpetaDatos, "files", nombre);
                if (nombre.Length == 0 || nombre.Contains("/") || nombre.Contains("\\") || nombre.Contains("..") || !File.Exists(f))
                    return NoEncontrado(res);
                byte[] datos = File.ReadAllBytes(f);
                Enviar(res, 200, TipoDe(nombre), datos);
                return "200 files/" + nombre + " (" + datos.Length + " bytes)";
            }
            if (ruta.EndsWith("/encuesta.php"))
            {
                string linea = WebUtility.UrlDecode(query).Replace('\r', ' ').Replace('\n', ' ');
                lock (cerrojo) File.AppendAllText(FicheroRespuestas, linea + "\n");
                Enviar(res, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
                return "200 OK, survey answers: " + linea;
            }
            if (ruta.EndsWith("/maps/api/staticmap"))
            {
                // A map renderer is not rebuilt: the answer is a blank light grey image of the asked size.
                int w = 256, h = 256, escala = 1;
                string size = Campo(query, "size"), sc = Campo(query, "scale");
                if (size != null)
                {
                    string[] p = size.Split('x');
                    if (p.Length == 2) { int.TryParse(p[0], out w); int.TryParse(p[1], out h); }
                }
                if (sc != null) int.TryParse(sc, out escala);
                escala = Math.Clamp(escala, 1, 4);
                w = Math.Clamp(w, 1, 1024) * escala;
                h = Math.Clamp(h, 1, 1024) * escala;
                byte[] px = new byte[w * h * 3];
                Array.Fill(px, (byte)235);
                var ms = new MemoryStream();
                new ImageWriter().WritePng(px, w, h, ColorComponents.RedGreenBlue, ms);
                Enviar(res, 200, "image/png", ms.ToArray());
                return "200 blank map " + w + "x" + h;
            }
            if (ruta.EndsWith("/__utm.gif"))
            {
                Enviar(res, 200, "image/gif", Gif);
                return "200 gif";
            }
            return NoEncontrado(res);
        }

        static bool IsDigits(string s)
        {
            foreach (char c in s) if (c < '0' || c > '9') return false;
            return true;
        }

        static string TipoDe(string nombre)
        {
            string e = Path.GetExtension(nombre).ToLowerInvariant();
            return e == ".png" ? "image/png" : e == ".jpg" || e == ".jpeg" ? "image/jpeg" : e == ".mp4" ? "video/mp4"
                : e == ".txt" ? "text/plain; charset=utf-8" : "application/octet-stream";
        }

        /// <summary>The decoded value of a field of a form body or query string, or null.</summary>
        static string Campo(string texto, string nombre)
        {
            foreach (string par in texto.Split('&'))
            {
                int k = par.IndexOf('=');
                string clave = WebUtility.UrlDecode(k < 0 ? par : par.Substring(0, k));
                if (clave == nombre) return k < 0 ? "" : WebUtility.UrlDecode(par.Substring(k + 1));
            }
            return null;
        }

        static string NoEncontrado(HttpListenerResponse res)
        {
            Enviar(res, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
            return "404";
        }

        static void Enviar(HttpListenerResponse res, int estado, string tipo, byte[] cuerpo)
        {
            res.StatusCode = estado;
            res.ContentType = tipo;
            res.ContentLength64 = cuerpo.Length;
            res.OutputStream.Write(cuerpo, 0, cuerpo.Length);
            res.OutputStream.Close();
        }
    }
}
