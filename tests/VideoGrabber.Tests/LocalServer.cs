/*
 * Serves byte bodies over HTTP on a free port so tests can download them. The constructor finds a
 * free port, listens on it for any host name and starts a background thread running Serve. Serve
 * passes each request to Answer on the thread pool. Answer looks the request path up in oContent,
 * which Add fills under a lock. Range requests are recorded in lstRangeRequests and answered with
 * Content-Range. nDelayPerChunkMs slows every 16 KB write so a test can pause a download part-way
 * through. Dispose stops the listener, which makes GetContext throw and ends the Serve loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that stands in for the video sites in tests. It serves the
    /// bodies added with Add, answers Range requests with 206, and 404 for anything else.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener oListener = new HttpListener();
        /// <summary>
        /// Keyed by the request's absolute path without its query; the value holds the body and its
        /// content type. Add runs on the test thread and Answer on pool threads, so both lock this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, Tuple<byte[], string>> oContent = new Dictionary<string, Tuple<byte[], string>>();
        /// <summary>
        /// Holds raw Range header values in arrival order; Answer adds to it under a lock on the
        /// list itself.
        /// </summary>
        public readonly List<string> lstRangeRequests = new List<string>();
        /// <summary>
        /// Answer reads this before every chunk without a lock, so a test can change it while a
        /// response is being written; zero or less means no pause.
        /// </summary>
        public int nDelayPerChunkMs;

        public LocalServer()
        {
            // Port 0 makes the system pick a free port; the probe is stopped so that HttpListener
            // can bind the same number.
            TcpListener oProbe = new TcpListener(IPAddress.Loopback, 0);
            oProbe.Start();
            Port = ((IPEndPoint)oProbe.LocalEndpoint).Port;
            oProbe.Stop();
            // Any host name: a download sent through the proxy setting asks for the site's own URL.
            oListener.Prefixes.Add("http://*:" + Port + "/");
            oListener.Start();
            // A background thread does not keep the test process alive once the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public string Url(string sPath)
        {
            return "http://127.0.0.1:" + Port + sPath;
        }

        public string Add(string sPath, byte[] oBody, string sContentType)
        {
            lock (oContent)
            {
                // Adding a path that already exists replaces its body and type.
                oContent[sPath] = Tuple.Create(oBody, sContentType);
            }
            return Url(sPath);
        }

        public string Add(string sPath, string sText, string sContentType = "text/html")
        {
            return Add(sPath, Encoding.UTF8.GetBytes(sText), sContentType);
        }

        public static byte[] MakeBody(int nSize, int nSeed = 7)
        {
            byte[] oBody = new byte[nSize];
            // A fixed seed always gives the same bytes, so different seeds give bodies a test can
            // tell apart.
            new Random(nSeed).NextBytes(oBody);
            return oBody;
        }

        private void Serve()
        {
            while (oListener.IsListening)
            {
                HttpListenerContext oContext;
                try
                {
                    // Blocks until a request arrives and throws once the listener is stopped;
                    // returning then ends this thread.
                    oContext = oListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request gets its own work item, so a response slowed by nDelayPerChunkMs
                // does not hold up later requests.
                ThreadPool.QueueUserWorkItem(_ => Answer(oContext));
            }
        }

        private void Answer(HttpListenerContext oContext)
        {
            try
            {
                Tuple<byte[], string> oItem;
                lock (oContent)
                {
                    oContent.TryGetValue(oContext.Request.Url.AbsolutePath, out oItem);
                }
                HttpListenerResponse oResponse = oContext.Response;
                // An unknown path gets an empty 404.
                if (oItem == null)
                {
                    oResponse.StatusCode = 404;
                    oResponse.Close();
                    return;
                }
                byte[] oBody = oItem.Item1;
                long nStart = 0;
                // Without a Range header the whole body is sent with status 200. For an empty body
                // nEnd is -1, so the length is 0 and the write loop never runs.
                long nEnd = oBody.Length - 1;
                string sRange = oContext.Request.Headers["Range"];
                if (!string.IsNullOrEmpty(sRange) && sRange.StartsWith("bytes="))
                {
                    lock (lstRangeRequests)
                    {
                        lstRangeRequests.Add(sRange);
                    }
                    // For "bytes=100-" the parts are "100" and "", so the end stays at the last
                    // byte. For "bytes=0-499" on a 300000-byte body, nEnd is 499, Content-Range is
                    // "bytes 0-499/300000" and the length is 500. An end past the body is clamped
                    // to the last byte.
                    string[] sParts = sRange.Substring(6).Split('-');
                    nStart = long.Parse(sParts[0]);
                    if (sParts[1].Length > 0)
                    {
                        nEnd = Math.Min(nEnd, long.Parse(sParts[1]));
                    }
                    oResponse.StatusCode = 206;
                    oResponse.AddHeader("Content-Range", "bytes " + nStart + "-" + nEnd + "/" + oBody.Length);
                }
                oResponse.ContentType = oItem.Item2;
                oResponse.AddHeader("Accept-Ranges", "bytes");
                // The length is set before any write to the output stream.
                oResponse.ContentLength64 = nEnd + 1 - nStart;
                // A HEAD request gets the headers and the length but no body.
                if (oContext.Request.HttpMethod != "HEAD")
                {
                    // The body is written in 16384-byte chunks, and the last chunk is shorter.
                    // Example: 300000 bytes take 18 full chunks plus one of 5088.
                    for (long nPos = nStart; nPos <= nEnd; nPos += 16384)
                    {
                        int nCount = (int)Math.Min(16384, nEnd + 1 - nPos);
                        oResponse.OutputStream.Write(oBody, (int)nPos, nCount);
                        if (nDelayPerChunkMs > 0)
                        {
                            Thread.Sleep(nDelayPerChunkMs);
                        }
                    }
                }
                oResponse.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            try
            {
                // Any exception from stopping or closing is ignored.
                oListener.Stop();
                oListener.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
