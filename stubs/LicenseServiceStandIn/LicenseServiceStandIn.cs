// Stand-in for the licence service (ApiSWLicenses), which can't be had. It is an HTTP server on
// this machine that refuses every activation: it answers NotFound's text, "NotFound", to every
// request, so no licence is ever issued through it.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServiceStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var service = new LicenseService(args.Length > 0 ? args[0] : LicenseService.DefaultPrefix);
            service.Start();
            Console.WriteLine("licence service stand-in refusing every activation on " + service.Prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class LicenseService
    {
        public const string DefaultPrefix = "http://127.0.0.1:5080/";

        private readonly HttpListener _listener = new HttpListener();

        public LicenseService(string prefix)
        {
            Prefix = prefix;
            _listener.Prefixes.Add(prefix);
        }

        public string Prefix { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = _listener.GetContext();
                    var reply = Encoding.UTF8.GetBytes("NotFound");
                    context.Response.ContentType = "text/plain";
                    context.Response.ContentLength64 = reply.Length;
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was closed.
            }
        }
    }
}
