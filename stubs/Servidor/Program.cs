// Stand-in for the app's web servers (visual search service, REST content site, survey script,
// static map service, connectivity check), which cannot be had here.
// Usage: Servidor PORT [DATA_FOLDER] [ANSWERS_FILE]. Point the app at it with http_proxy=http://127.0.0.1:PORT.
using System;
using System.Threading;

namespace Servidor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int puerto))
            {
                Console.Error.WriteLine("usage: Servidor PORT [DATA_FOLDER] [ANSWERS_FILE]");
                return 2;
            }
            string datos = args.Length > 1 ? args[1] : null;
            string respuestas = args.Length > 2 ? args[2] : null;
            ServidorPruebas servidor = ServidorPruebas.Iniciar(puerto, datos, respuestas);
            Console.WriteLine("Servidor listening on port " + puerto + ", data " + servidor.CarpetaDatos + ", answers " + servidor.FicheroRespuestas);
            // Waits forever (also when started in the background with no usable standard input).
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
