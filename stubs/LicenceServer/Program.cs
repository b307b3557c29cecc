// Stand-in for the licence server that VideoGrabber's Program.RegisterVerify posts keys to.
// It ALWAYS REFUSES: every key gets "status=refused". It can never register a copy.
// Start: mono LicenceServer.exe [prefix]   (prefix defaults to http://127.0.0.1:47913/,
// the LicenceServerUrl in src/App.config). It listens on 127.0.0.1 only, prints
// "Listening on <prefix>" once ready and one line per request it answers.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace LicenceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string sPrefix = args.Length > 0 ? args[0] : "http://127.0.0.1:47913/";
            HttpListener oListener = new HttpListener();
            oListener.Prefixes.Add(sPrefix);
            oListener.Start();
            Console.WriteLine("Listening on " + sPrefix);
            Console.Out.Flush();
            while (oListener.IsListening)
            {
                HttpListenerContext oContext = oListener.GetContext();
                try
                {
                    string sBody;
                    using (StreamReader oReader = new StreamReader(oContext.Request.InputStream, Encoding.UTF8))
                    {
                        sBody = oReader.ReadToEnd();
                    }
                    NameValueCollection oForm = HttpUtility.ParseQueryString(sBody);
                    string sKey = oForm["key"] ?? string.Empty;
                    // Every key is refused, well-formed or not; the reason only tells them apart.
                    string sReason = sKey.Length == 37 ? "not issued by this server" : "malformed";
                    string sAnswer = "status=refused\nreason=" + sReason + "\n";
                    byte[] oAnswer = Encoding.UTF8.GetBytes(sAnswer);
                    oContext.Response.ContentType = "text/plain; charset=utf-8";
                    oContext.Response.ContentLength64 = oAnswer.Length;
                    oContext.Response.OutputStream.Write(oAnswer, 0, oAnswer.Length);
                    Console.WriteLine("refused " + oContext.Request.HttpMethod + " " + oContext.Request.Url.AbsolutePath + " (" + sReason + ")");
                    Console.Out.Flush();
                    oContext.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }
    }
}
