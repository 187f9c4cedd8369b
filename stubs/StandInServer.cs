// Stand-in server, not the real services: it answers on this machine, at the addresses that
// src/Licensing/strings.txt names, for the licence server (BKReg), the tenant service (MSad) and
// the address echo service, none of which can be had here.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace StandIn
{
    public static class StandInServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8733/";
            Start(prefix);
            Console.WriteLine("Stand-in server listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception)
                    {
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string text;
            if (context.Request.HttpMethod == "GET" && path == "/ip")
            {
                // The address echo service: answers the caller's address as it sees it.
                text = context.Request.RemoteEndPoint.Address.ToString();
            }
            else if (context.Request.HttpMethod == "POST" && (path == "/BKReg.svc" || path == "/MSad.svc"))
            {
                XElement operation = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().Single();
                XElement input = operation.Elements().Single();
                string answer = path == "/BKReg.svc" ? Licence() : Tenant(input);
                XNamespace ns = operation.Name.Namespace;
                string name = operation.Name.LocalName;
                text = new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(ns + (name + "Response"), new XElement(ns + (name + "Result"),
                        new XElement(input.Elements().First().Name.Namespace + "response", answer))))).ToString();
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            else
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        // POST /BKReg.svc: the licence server, which can't be had here. It always refuses:
        // Registration and CheckLicense answer "2", whatever the request holds.
        private static string Licence()
        {
            return "2";
        }

        // POST /MSad.svc: the tenant (directory) service, a plain stand-in: GetTen answers the domain of Email1.
        private static string Tenant(XElement input)
        {
            string email1 = input.Elements().Single(field => field.Name.LocalName == "Email1").Value;
            return email1.Substring(email1.IndexOf('@') + 1);
        }
    }
}
