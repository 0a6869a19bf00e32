/*
 * Runs RESTService and the older RequestManager queue against a local one-request HTTP server and
 * checks the method, path, headers and body that arrive on the wire. Responses come back through
 * callbacks, so each call is driven by PumpUntil, which runs frames until the callback has fired.
 * The tests cover JSON, URL-encoded, multipart and XML bodies. They also cover MAC and OAuth 1.0
 * signatures, recomputed here with HMAC-SHA1, priority order in the queue, and a dispatcher that
 * answers from resource files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Teldelix.Core;
using Teldelix.Core.Server.HTTP;
using Teldelix.Core.Server.Security;
using Xunit;

namespace Jalvavia.Tests
{
    /// <summary>A one-request HTTP server on 127.0.0.1 that records what it received.</summary>
    internal sealed class OneShotServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly Uri BaseUri;
        /// <summary>
        /// These are filled from the single request the server handles, so they stay null until
        /// that request has been read.
        /// </summary>
        public string Method, Path, Body;
        public byte[] BodyBytes;
        public WebHeaderCollection Headers;
        /// <summary>
        /// Completes once the one response has been written.
        /// </summary>
        public readonly Task Served;

        public OneShotServer(int status, string location, string responseBody)
        {
            // Binding to port 0 lets the OS pick a free port, which is read and then released so
            // HttpListener can register it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(BaseUri.AbsoluteUri);
            _listener.Start();
            // Only one GetContextAsync is awaited, so any second request to the same server is
            // never answered.
            Served = Task.Run(async () =>
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                Method = context.Request.HttpMethod;
                Path = context.Request.RawUrl;
                Headers = (WebHeaderCollection)context.Request.Headers;
                using (MemoryStream body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    BodyBytes = body.ToArray();
                    // Body keeps a UTF-8 text view for string asserts, while BodyBytes keeps the
                    // raw bytes for binary checks such as the JPEG search.
                    Body = Encoding.UTF8.GetString(BodyBytes);
                }
                context.Response.StatusCode = status;
                // A null location sends no Location header.
                if (location != null)
                {
                    context.Response.AddHeader("Location", location);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(responseBody);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it to the client.
                context.Response.Close();
            });
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public class RestTests
    {
        /// <summary>
        /// Fails the test after ten seconds of wall time. Each pass calls Global.Initialize, runs
        /// one 0.02-second frame and sleeps 5 ms, giving the server's background task time.
        /// </summary>
        internal static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Global.Initialize();
                UnityEngine.FrameLoop.RunFrame(0.02f);
                Thread.Sleep(5);
            }
        }

        private static RESTResponse Call(OneShotServer server, RESTRequest request)
        {
            // Nullable so that HasValue marks that the callback has fired; the service is disposed
            // only after that.
            RESTResponse? response = null;
            using (RESTService service = new RESTService(server.BaseUri))
            {
                service.Call(request, r => response = r);
                PumpUntil(() => response.HasValue);
            }
            return response.Value;
        }

        [Fact]
        public void JsonBodyWithMacSignatureReachesTheServerAndTheLocationComesBack()
        {
            using (OneShotServer server = new OneShotServer(201, "/api/sessions/42", "{}"))
            {
                RESTRequest request = RESTRequest.Create("api/sessions", ContentType.ApplicationJson, AcceptType.ApplicationJson, HttpMethod.Post,
                    new Dictionary<string, string>(), new Dictionary<string, RequestFieldValue> { { "name", new RequestFieldValue("a b") }, { "count", new RequestFieldValue(3) } }, null);
                request.SetQueryParameter("lang", "en us");
                request.SetQueryParameter("q", "a&b=c#d+e");
                request.AuthenticationData = new MacAuthenticationData("client", "secret");

                RESTResponse response = Call(server, request);

                Assert.False(response.HasError, response.ErrorMessage);
                // The Location header the server set comes back among the response headers.
                Assert.EndsWith("/api/sessions/42", response.Headers["LOCATION"]);
                Assert.Equal("POST", server.Method);
                // Spaces become %20, and &, =, # and + are escaped, so each query value arrives
                // whole: "en us" is sent as lang=en%20us.
                Assert.Equal("/api/sessions?lang=en%20us&q=a%26b%3Dc%23d%2Be", server.Path);
                // The override header carries the real verb; the PUT test below shows that the
                // method itself is sent as POST.
                Assert.Equal("POST", server.Headers["X-HTTP-Method-Override"]);
                Assert.StartsWith("application/json", server.Headers["Content-Type"]);
                JObject body = JObject.Parse(server.Body);
                Assert.Equal("a b", (string)body["name"]);
                Assert.Equal(3, (int)body["count"]);

                // The header carries id, ts, nonce and mac; the timestamp and nonce are read back
                // from it to recompute the signature.
                Match mac = Regex.Match(server.Headers["Authorization"], "^MAC id=\"(.*)\",ts=\"(.*)\",nonce=\"(.*)\",mac=\"(.*)\"$");
                Assert.True(mac.Success);
                // The signed text is id, timestamp, nonce, method, path with query, host and port,
                // each on its own line and ending with a newline. It is keyed with the secret.
                string signed = string.Join(Environment.NewLine, new[] { "client", mac.Groups[2].Value, mac.Groups[3].Value, "POST",
                    server.Path, "127.0.0.1", server.BaseUri.Port.ToString() }) + Environment.NewLine;
                string expected = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes(signed)));
                Assert.Equal(expected, mac.Groups[4].Value);
            }
        }

        [Fact]
        public void UrlEncodedFormIsSentAndAnHttpErrorIsReported()
        {
            using (OneShotServer server = new OneShotServer(404, null, "missing"))
            {
                RESTRequest request = RESTRequest.Create("form", ContentType.UrlEncoded, AcceptType.DontCare, HttpMethod.Put,
                    new Dictionary<string, string>(), new Dictionary<string, RequestFieldValue> { { "n", new RequestFieldValue(3.9) }, { "ok", new RequestFieldValue(true) }, { "s", new RequestFieldValue("x&y") } }, null);

                RESTResponse response = Call(server, request);

                Assert.True(response.HasError);
                // A PUT goes out as POST with the real verb in X-HTTP-Method-Override.
                Assert.Equal("POST", server.Method);
                Assert.Equal("PUT", server.Headers["X-HTTP-Method-Override"]);
                Assert.StartsWith("application/x-www-form-urlencoded", server.Headers["Content-Type"]);
                // Fields appear in the order given: the double is written as 3.9, the bool as
                // True, and & inside a value becomes %26.
                Assert.Equal("n=3.9&ok=True&s=x%26y", server.Body);
            }
        }

        [Fact]
        public void MultipartFormCarriesFieldsAndAJpegEncodedImage()
        {
            using (OneShotServer server = new OneShotServer(200, null, "ok"))
            {
                // An 8x8 texture is enough to produce JPEG bytes for the image part.
                UnityEngine.Texture2D texture = new UnityEngine.Texture2D(8, 8);
                RESTRequest request = RESTRequest.Create("upload", ContentType.MultipartFormData, AcceptType.DontCare, HttpMethod.Post,
                    new Dictionary<string, string>(), new Dictionary<string, RequestFieldValue> { { "title", new RequestFieldValue("pic") } },
                    new Dictionary<string, IRequestBinaryData> { { "image", new RequestImageData(texture, RequestImageData.RequestImageDataType.JPEG, 90f) } });

                RESTResponse response = Call(server, request);

                Assert.Equal("ok", response.Text);
                // The boundary may be quoted or not; the capture stops at a quote.
                Match boundary = Regex.Match(server.Headers["Content-Type"], "^multipart/form-data; boundary=\"?([^\"]+)");
                Assert.True(boundary.Success, server.Headers["Content-Type"]);
                Assert.Contains("--" + boundary.Groups[1].Value, server.Body);
                Assert.Contains("name=\"title\"", server.Body);
                // A blank line separates the title part's headers from its value.
                Assert.Contains("\r\n\r\npic\r\n", server.Body);
                Assert.Contains("filename=\"Image.jpeg\"", server.Body);
                Assert.Contains("image/jpeg", server.Body);
                // The image part is a JPEG: it starts with the SOI marker.
                byte[] soi = { 0xFF, 0xD8, 0xFF };
                // Scans every offset of the raw body, because the string view cannot hold JPEG
                // data faithfully.
                Assert.Contains(Enumerable.Range(0, server.BodyBytes.Length - 2), i => server.BodyBytes.Skip(i).Take(3).SequenceEqual(soi));
            }
        }

        [Fact]
        public void XmlBodyComesFromItsFieldAndAMissingFieldFailsBeforeSending()
        {
            using (OneShotServer server = new OneShotServer(200, null, "<ok/>"))
            {
                RESTRequest request = RESTRequest.Create("xml", ContentType.ApplicationXml, AcceptType.ApplicationXml, HttpMethod.Post,
                    new Dictionary<string, string>(), new Dictionary<string, RequestFieldValue> { { "xml", new RequestFieldValue("<a>1</a>") } }, null);
                // A request with no 'xml' field fails with an error naming the field. The server
                // answers only one request, so the later successful call shows that this one was
                // never sent.
                RESTResponse missing = Call(server, RESTRequest.Create("xml", ContentType.ApplicationXml, HttpMethod.Post));
                Assert.Contains("'xml'", missing.ErrorMessage);

                Assert.Equal("<ok/>", Call(server, request).Text);
                // The body is the xml field's text exactly as given.
                Assert.Equal("<a>1</a>", server.Body);
                Assert.StartsWith("application/xml", server.Headers["Content-Type"]);
                // AcceptType.ApplicationXml becomes the Accept header.
                Assert.Equal("application/xml", server.Headers["Accept"]);
            }
        }

        [Fact]
        public void TheLegacyQueueSendsRequestsByPriorityAndReadsFileUrls()
        {
            // A unique temporary folder per run keeps the file URLs apart from other runs.
            string folder = Path.Combine(Path.GetTempPath(), "jalvavia-queue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            List<string> read = new List<string>();
            // Requests are added as low, high, normal, so a first-in-first-out queue would not
            // match the order asserted below.
            foreach (KeyValuePair<string, RequestPriority> item in new Dictionary<string, RequestPriority> { { "low", RequestPriority.Low }, { "high", RequestPriority.High }, { "normal", RequestPriority.Normal } })
            {
                File.WriteAllText(Path.Combine(folder, item.Key + " #1 file.txt"), item.Key);
                // The file names contain spaces and #. AbsoluteUri escapes them, so the URL points
                // at the file rather than treating #1 as a fragment.
                Request request = new Request(new Uri(new Uri(Path.Combine(folder, item.Key + " #1 file.txt")).AbsoluteUri), item.Value);
                // Each completion appends the file's text, so the list records the order in which
                // requests finished.
                request.Completed += www => read.Add(www.text);
                RequestManager.Add(request);
            }
            // An Immediate request added last is sent next, with its query value kept whole.
            using (OneShotServer server = new OneShotServer(200, null, "immediate"))
            {
                Request immediate = new Request(new Uri(server.BaseUri, "q"), RequestPriority.Immediate);
                immediate.SetQueryParameter("v", "a&b=c#d");
                immediate.Completed += www => read.Add(www.text);
                RequestManager.Add(immediate);

                // Waits for four callbacks: the three files plus the server request.
                PumpUntil(() => read.Count == 4);

                Assert.Equal(new[] { "immediate", "high", "normal", "low" }, read);
                // The query value is escaped, with & as %26, = as %3D and # as %23.
                Assert.Equal("/q?v=a%26b%3Dc%23d", server.Path);
            }
        }

        [Fact]
        public void OAuthHeaderCarriesTheHmacSha1SignatureOfTheRequest()
        {
            // The mixed-case name and the space in a value exercise ordinal sorting and
            // percent-encoding in the signature base.
            Dictionary<string, string> parameters = new Dictionary<string, string> { { "b", "2 3" }, { "a", "1" }, { "Z", "4" } };
            OAuthHeaderData header = OAuthUtilities.AuthenticateForOAuth10("http://127.0.0.1/api/x", "GET", "key", "csecret", "tok", "tsecret", parameters);

            Assert.Equal("Authorization", header.Header);
            Dictionary<string, string> values = Regex.Matches(header.Contents, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
            Assert.StartsWith("OAuth ", header.Contents);
            Assert.Equal("key", values["oauth_consumer_key"]);
            Assert.Equal("tok", values["oauth_token"]);

            // Ordinal order puts Z before a and b, so the normalised string starts Z=4&a=1&b=2%203
            // before the oauth_ names are merged in.
            SortedDictionary<string, string> all = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            foreach (string name in new[] { "oauth_consumer_key", "oauth_token", "oauth_signature_method", "oauth_timestamp", "oauth_nonce", "oauth_version" })
            {
                all[name] = values[name];
            }
            // Values are percent-encoded and joined as name=value pairs with &. The URL and that
            // string are then each encoded again into the base string.
            string normalized = string.Join("&", all.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            string baseString = "GET&" + Uri.EscapeDataString("http://127.0.0.1/api/x") + "&" + Uri.EscapeDataString(normalized);
            // The HMAC key is the consumer secret and the token secret joined by &.
            string expected = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes("csecret&tsecret")).ComputeHash(Encoding.UTF8.GetBytes(baseString)));
            Assert.Equal(expected, values["oauth_signature"]);

            // A null token secret yields a header with no name.
            Assert.Null(OAuthUtilities.AuthenticateForOAuth10("http://h/", "GET", "key", "s", "tok", null, null).Header);
        }

        [Fact]
        public void LocalTextAssetDispatcherAnswersFromResources()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jalvavia-res-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            File.WriteAllText(Path.Combine(folder, "Data", "Hello.json"), "{\"hello\":1}");
            // Resources.RootFolder is global, so the finally block restores it even if an assert
            // fails.
            string previous = UnityEngine.Resources.RootFolder;
            UnityEngine.Resources.RootFolder = folder;
            try
            {
                List<RESTResponse> responses = new List<RESTResponse>();
                using (RESTService service = new RESTService(new Uri("http://127.0.0.1/")))
                {
                    // Data/Hello is served from Data/Hello.json under the root folder;
                    // Data/Missing has no file.
                    service.Call<LocalTextAssetDispatcher>(RESTRequest.Create("Data/Hello", ContentType.ApplicationJson), r => responses.Add(r));
                    service.Call<LocalTextAssetDispatcher>(RESTRequest.Create("Data/Missing", ContentType.ApplicationJson), r => responses.Add(r));
                }
                // Both responses are read straight after the service is disposed, with no frames
                // pumped.
                Assert.Equal("{\"hello\":1}", responses[0].Text);
                Assert.True(responses[1].HasError);
            }
            finally
            {
                UnityEngine.Resources.RootFolder = previous;
            }
        }
    }
}
