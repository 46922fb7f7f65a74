// Stand-in for the HttpServer library (not served here): only the members TwiChaDash calls,
// handing the HTTP itself on to System.Net.HttpListener. Each request is answered with what
// the RequestReceived handler wrote into Response.Body, under Response.ContentType.Value.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using HttpServer.Messages;

namespace HttpServer.Messages
{
    public class ContentTypeHeader
    {
        public string Value { get; set; } = "text/html";
    }
}

namespace HttpServer
{
    public class HttpRequest
    {
        public Uri Uri { get; internal set; }
    }

    public class HttpResponse
    {
        public ContentTypeHeader ContentType { get; } = new ContentTypeHeader();
        public Stream Body { get; } = new MemoryStream();
    }

    public class RequestEventArgs : EventArgs
    {
        public HttpRequest Request { get; internal set; }
        public HttpResponse Response { get; internal set; }
    }

    public class HttpListener
    {
        private readonly System.Net.HttpListener listener = new System.Net.HttpListener();

        public event EventHandler<RequestEventArgs> RequestReceived;

        public static HttpListener Create(IPAddress address, int port)
        {
            var server = new HttpListener();
            server.listener.Prefixes.Add("http://" + address + ":" + port + "/");
            return server;
        }

        /// <summary>
        /// The backlog argument is ignored here, unlike the HttpServer library, which passes it on
        /// to its socket listener.
        /// </summary>
        public void Start(int backlog)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var args = new RequestEventArgs { Request = new HttpRequest { Uri = context.Request.Url }, Response = new HttpResponse() };
            try
            {
                RequestReceived?.Invoke(this, args);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            var body = ((MemoryStream)args.Response.Body).ToArray();
            context.Response.ContentType = args.Response.ContentType.Value;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
