// Stand-in for the midaLio licence server, which cannot be had here: it listens on the loopback base
// URL it is given and refuses every request with 403 and an error_code of "unlicensed".
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LicenceServer
{
    public static class Program
    {
        public const string Refusal = "Licence refused: this server grants no licence";

        public static HttpListener Start(string baseUrl)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl.TrimEnd('/') + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    byte[] body = Encoding.UTF8.GetBytes("{\"error_code\":\"unlicensed\",\"message\":\"" + Refusal + "\"}");
                    context.Response.StatusCode = 403;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("Licence server stand-in refusing every request at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
