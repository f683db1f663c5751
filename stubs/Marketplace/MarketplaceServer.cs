// Stand-in for the marketplace's web services: one HTTP listener on 127.0.0.1 that routes each
// call by path (one path per service URL of the library's settings file) and, within a path, by
// the call-name or operation-name header. Every answer is computed from the in-memory state that
// MarketplaceState loads from marketplace.xml, and from the request.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer : IDisposable
    {
        public static readonly XNamespace Urn = "urn:ebay:apis:eBLBaseComponents";
        public static readonly XNamespace Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        private HttpListener _listener;

        public MarketplaceState State { get; private set; }

        public MarketplaceServer(string dataFile = null)
        {
            State = new MarketplaceState(dataFile ?? Path.Combine(AppContext.BaseDirectory, "marketplace.xml"));
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener?.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        /// <summary>One request received: its headers, path, query and XML body (or null).</summary>
        public class Call
        {
            public HttpListenerRequest Http;
            public string Service;
            public string[] Path;
            public XElement Body;
            public bool Soap;
            public string Header(string name) { return Http.Headers[name]; }
        }

        /// <summary>What a handler answers: an XML document, or plain text, plus extra headers.</summary>
        public class Reply
        {
            public XElement Xml;
            public string Text;
            public string ContentType;
            public int Status = 200;
            public WebHeaderCollection Headers = new WebHeaderCollection();
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var call = new Call { Http = context.Request };
                call.Path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                call.Service = call.Path[0];
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (body.Length > 0)
                {
                    XElement root = XElement.Parse(body);
                    call.Soap = root.Name == Soap12 + "Envelope";
                    call.Body = call.Soap ? root.Element(Soap12 + "Body").Elements().FirstOrDefault() : root;
                }
                lock (State)
                {
                    // Auctions are settled only when a request arrives, against the marketplace
                    // clock; the real service ends them at their end time whether or not anyone
                    // calls.
                    State.SettleEndedAuctions(Now);
                    reply = Route(call);
                }
                if (reply != null && reply.Xml != null && call.Soap)
                {
                    reply.Xml = new XElement(Soap12 + "Envelope", new XElement(Soap12 + "Body", reply.Xml));
                    reply.ContentType = "application/soap+xml; charset=utf-8";
                }
            }
            catch (Exception e)
            {
                // Any failure, including a body that is not XML or a missing header, answers HTTP
                // 400 with the exception message as plain text. The real services answer with an
                // XML error document.
                reply = new Reply { Status = 400, Text = e.Message };
            }
            Send(context.Response, reply ?? new Reply { Status = 404, Text = "No such service" });
        }

        private static void Send(HttpListenerResponse response, Reply reply)
        {
            response.StatusCode = reply.Status;
            response.Headers.Add(reply.Headers);
            response.ContentType = reply.ContentType ?? (reply.Xml != null ? "text/xml; charset=utf-8" : "text/plain; charset=utf-8");
            byte[] data = Encoding.UTF8.GetBytes(reply.Xml != null ? reply.Xml.ToString(SaveOptions.DisableFormatting) : reply.Text ?? "");
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        private Reply Route(Call call)
        {
            switch (call.Service)
            {
                case "trading":
                    return Trading(call, call.Header("X-EBAY-API-CALL-NAME"));
                case "shopping":
                    return Shopping(call, call.Header("X-EBAY-API-CALL-NAME"));
                case "authentication":
                case "addressbook":
                case "finding":
                case "findinguser":
                case "configuration":
                case "tracking":
                case "myebayapplication":
                case "cart":
                case "notification":
                    return Soa(call, call.Header("X-EBAY-SOA-OPERATION-NAME"));
                case "commonmobileapp":
                    return call.Body.Name.LocalName == "getItemIncentivesRequest" ? GetItemIncentives(call) : null;
                case "autocomplete":
                    return Autocomplete(call.Path);
                case "deals":
                    return DealFeed(call.Path);
                case "dealblast":
                    return DealBlast();
                case "dealfinder":
                    return DealFinder(call.Http.QueryString);
                default:
                    return null;
            }
        }

        /// <summary>The marketplace's time: this machine's clock plus the data's clock offset.</summary>
        public DateTime Now { get { return DateTime.UtcNow + State.ClockOffset; } }

        public static string Iso(DateTime time)
        {
            return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }
    }
}
