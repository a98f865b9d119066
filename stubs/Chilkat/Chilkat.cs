// Stand-in for the Chilkat .NET library, which no package registry serves here.
// Only the members that the connectors in src/ call, written from those call sites and handing
// on to .NET (sockets, HttpWebRequest, X509Certificate2) and Newtonsoft.Json.
// Global.UnlockBundle always refuses: every caller takes its own licence branch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chilkat
{
    /// <summary>The licence check. No unlock code is accepted here.</summary>
    public class Global
    {
        /// <summary>
        /// Every unlock code is refused here, unlike Chilkat, where any string starts a 30-day
        /// trial and returns true.
        /// </summary>
        public bool UnlockBundle(string unlockCode)
        {
            return false;
        }
    }

    /// <summary>A JSON object over a Newtonsoft JObject.</summary>
    public class JsonObject
    {
        private JObject m_obj;

        public JsonObject() : this(new JObject()) { }

        private JsonObject(JObject obj)
        {
            m_obj = obj;
            EmitCompact = true;
        }

        public bool EmitCompact { get; set; }

        public int Size
        {
            get { return m_obj.Count; }
        }

        public bool Load(string json)
        {
            try
            {
                m_obj = JObject.Parse(json);
                return true;
            }
            catch (Exception)
            {
                m_obj = new JObject();
                return false;
            }
        }

        public string Emit()
        {
            return m_obj.ToString(EmitCompact ? Formatting.None : Formatting.Indented);
        }

        public bool AppendInt(string name, int value)
        {
            m_obj[name] = value;
            return true;
        }

        public bool AddObjectAt(int index, string name)
        {
            return InsertAt(index, new JProperty(name, new JObject()));
        }

        public bool AddStringAt(int index, string name, string value)
        {
            return InsertAt(index, new JProperty(name, value));
        }

        /// <summary>The object at that index, live: what is added to it is added to this one.</summary>
        public JsonObject ObjectAt(int index)
        {
            JObject child = index >= 0 && index < m_obj.Count ? m_obj.Properties().ElementAt(index).Value as JObject : null;
            return child == null ? null : new JsonObject(child);
        }

        public int SizeOfArray(string jsonPath)
        {
            JArray array = m_obj.SelectToken(jsonPath) as JArray;
            return array == null ? -1 : array.Count;
        }

        private bool InsertAt(int index, JProperty property)
        {
            m_obj.Remove(property.Name);
            if (index < 0 || index >= m_obj.Count)
            {
                m_obj.Add(property);
            }
            else
            {
                m_obj.Properties().ElementAt(index).AddBeforeSelf(property);
            }
            return true;
        }
    }

    /// <summary>A TCP socket (client, accepted connection or listener), with TLS for Connect and for a listener
    /// given a server certificate.</summary>
    public class Socket
    {
        private TcpListener m_listener;
        private TcpClient m_client;
        private Stream m_stream;
        private bool m_bConnected;
        private X509Certificate2 m_serverCert;

        public int MaxReadIdleMs { get; set; }
        public int MaxSendIdleMs { get; set; }
        public bool LastMethodSuccess { get; private set; }
        public string RemoteIpAddress { get; private set; }

        public bool IsConnected
        {
            get { return m_bConnected; }
        }

        public bool BindAndListen(int port, int backlog)
        {
            try
            {
                m_listener = new TcpListener(IPAddress.Any, port);
                m_listener.Start(backlog);
                LastMethodSuccess = true;
            }
            catch (SocketException)
            {
                m_listener = null;
                LastMethodSuccess = false;
            }
            return LastMethodSuccess;
        }

        /// <summary>Makes this listener a TLS server: each accepted connection does the server handshake with cert,
        /// which must hold its private key.</summary>
        public bool InitSslServer(Cert cert)
        {
            m_serverCert = cert == null ? null : cert.Certificate;
            LastMethodSuccess = m_serverCert != null && m_serverCert.HasPrivateKey;
            return LastMethodSuccess;
        }

        /// <summary>
        /// The next connection, or null when none comes within maxWaitMs. After InitSslServer, also null when the
        /// TLS handshake fails or does not end within maxWaitMs.
        /// </summary>
        public Socket AcceptNextConnection(int maxWaitMs)
        {
            LastMethodSuccess = m_listener != null && m_listener.Server.Poll(maxWaitMs * 1000, SelectMode.SelectRead);
            if (!LastMethodSuccess)
            {
                return null;
            }
            TcpClient client = m_listener.AcceptTcpClient();
            SslStream tls = null;
            if (m_serverCert != null)
            {
                try
                {
                    client.ReceiveTimeout = maxWaitMs;
                    tls = new SslStream(client.GetStream());
                    tls.AuthenticateAsServer(m_serverCert);
                    client.ReceiveTimeout = 0;
                }
                catch (Exception)
                {
                    client.Close();
                    LastMethodSuccess = false;
                    return null;
                }
            }
            Socket accepted = new Socket();
            accepted.Attach(client, tls);
            return accepted;
        }

        public bool Connect(string hostname, int port, bool ssl, int maxWaitMs)
        {
            TcpClient client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(hostname, port).Wait(maxWaitMs))
                {
                    throw new TimeoutException();
                }
                SslStream tls = null;
                if (ssl)
                {
                    tls = new SslStream(client.GetStream());
                    tls.AuthenticateAsClient(hostname);
                }
                Attach(client, tls);
                LastMethodSuccess = true;
            }
            catch (Exception)
            {
                client.Close();
                LastMethodSuccess = false;
            }
            return LastMethodSuccess;
        }

        /// <summary>
        /// What has arrived, as text. Null when nothing arrives within MaxReadIdleMs, and null once
        /// the peer has closed, after which IsConnected is false.
        /// </summary>
        public string ReceiveString()
        {
            LastMethodSuccess = false;
            if (!m_bConnected)
            {
                return null;
            }
            try
            {
                int waitMicroSeconds = MaxReadIdleMs > 0 ? MaxReadIdleMs * 1000 : -1;
                if (!m_client.Client.Poll(waitMicroSeconds, SelectMode.SelectRead))
                {
                    return null;
                }
                byte[] buffer = new byte[65536];
                int count = m_stream.Read(buffer, 0, buffer.Length);
                if (count > 0)
                {
                    LastMethodSuccess = true;
                    return Encoding.UTF8.GetString(buffer, 0, count);
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            Close(0);
            return null;
        }

        /// <summary>
        /// maxWaitMs is ignored and the streams close at once, whereas Chilkat uses it to wait for
        /// the TLS shutdown exchange.
        /// </summary>
        public bool Close(int maxWaitMs)
        {
            m_bConnected = false;
            if (m_stream != null)
            {
                m_stream.Close();
            }
            if (m_client != null)
            {
                m_client.Close();
            }
            if (m_listener != null)
            {
                m_listener.Stop();
            }
            return true;
        }

        private void Attach(TcpClient client, Stream tls)
        {
            m_client = client;
            m_stream = tls ?? client.GetStream();
            if (MaxSendIdleMs > 0)
            {
                m_client.SendTimeout = MaxSendIdleMs;
            }
            RemoteIpAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
            m_bConnected = true;
        }
    }

    /// <summary>A certificate, with its private key when it came from a PFX file.</summary>
    public class Cert
    {
        internal X509Certificate2 Certificate { get; set; }
    }

    /// <summary>A certificate store that holds what a PFX file holds.</summary>
    public class CertStore
    {
        private X509Certificate2Collection m_certs = new X509Certificate2Collection();

        /// <summary>The certificate at index (0 is the first in the file), or null.</summary>
        public Cert GetCertificate(int index)
        {
            return index >= 0 && index < m_certs.Count ? new Cert { Certificate = m_certs[index] } : null;
        }

        public bool LoadPfxFile(string pfxPath, string password)
        {
            try
            {
                m_certs.Import(pfxPath, password, X509KeyStorageFlags.DefaultKeySet);
                return m_certs.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class FileAccess
    {
        public bool LastMethodSuccess { get; private set; }

        public string ReadEntireTextFile(string path, string charset)
        {
            try
            {
                string text = File.ReadAllText(path, Encoding.GetEncoding(charset));
                LastMethodSuccess = true;
                return text;
            }
            catch (Exception)
            {
                LastMethodSuccess = false;
                return null;
            }
        }
    }

    /// <summary>OAuth 1.0a request signing (HMAC-SHA1 or HMAC-SHA256), consumer key only.</summary>
    public class OAuth1
    {
        private readonly SortedDictionary<string, string> m_params = new SortedDictionary<string, string>(StringComparer.Ordinal);
        private string m_nonce = "";

        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string SignatureMethod { get; set; } = "HMAC-SHA1";
        public string OauthUrl { get; set; }
        public string OauthMethod { get; set; }

        public bool AddParam(string name, string value)
        {
            m_params[name] = value;
            return true;
        }

        public bool GenNonce(int numBytes)
        {
            byte[] bytes = new byte[numBytes];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            m_nonce = BitConverter.ToString(bytes).Replace("-", "");
            return true;
        }

        /// <summary>The Authorization header for one request.</summary>
        internal string AuthorizationHeader(string method, Uri url)
        {
            SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", ConsumerKey ?? "" },
                { "oauth_nonce", m_nonce },
                { "oauth_signature_method", SignatureMethod },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_version", "1.0" }
            };
            IEnumerable<string> all = oauth.Concat(m_params).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => Escape(p.Key) + "=" + Escape(p.Value));
            string baseString = method.ToUpperInvariant() + "&" + Escape(url.GetLeftPart(UriPartial.Path)) + "&" + Escape(string.Join("&", all));
            byte[] key = Encoding.ASCII.GetBytes(Escape(ConsumerSecret ?? "") + "&");
            using (HMAC hmac = SignatureMethod == "HMAC-SHA256" ? (HMAC)new HMACSHA256(key) : new HMACSHA1(key))
            {
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
            return "OAuth " + string.Join(", ", oauth.Select(p => p.Key + "=\"" + Escape(p.Value) + "\""));
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value);
        }
    }

    public class OAuth2
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public bool CodeChallenge { get; set; }
    }

    public class AuthAws
    {
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public string Region { get; set; }
        public string ServiceName { get; set; }
    }

    /// <summary>
    /// Stand-in for Google's service-account sign-in, a service this project does not rebuild:
    /// ObtainAccessToken always fails, so only an AccessToken already set is sent.
    /// </summary>
    public class AuthGoogle
    {
        public string JsonKey { get; set; }
        public string Scope { get; set; }
        public int ExpireNumSeconds { get; set; }
        public string AccessToken { get; set; }

        /// <summary>
        /// The connection argument is ignored and nothing is requested. Chilkat instead exchanges
        /// an assertion signed with JsonKey for a token over that connection and sets AccessToken.
        /// </summary>
        public bool ObtainAccessToken(Socket connection)
        {
            return false;
        }
    }

    /// <summary>A REST client over HttpWebRequest: Connect names the server, each call sends one request.</summary>
    public class Rest
    {
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, string>> m_query = new List<KeyValuePair<string, string>>();
        private string m_baseUrl = "";
        private OAuth1 m_oauth1;
        private AuthAws m_aws;

        public int ResponseStatusCode { get; private set; }
        public string LastErrorText { get; private set; } = "";

        /// <summary>
        /// Only opens and closes a plain TCP connection to check that the server is reachable, with
        /// no TLS handshake, and autoReconnect is ignored. Each later call sends its own
        /// HttpWebRequest, whereas Chilkat keeps and reuses the connection it opens here.
        /// </summary>
        public bool Connect(string hostname, int port, bool tls, bool autoReconnect)
        {
            m_baseUrl = (tls ? "https://" : "http://") + hostname + ":" + port;
            try
            {
                using (TcpClient probe = new TcpClient())
                {
                    probe.Connect(hostname, port);
                }
                return true;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
                return false;
            }
        }

        public bool SetAuthBasic(string username, string password)
        {
            return AddHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
        }

        /// <summary>
        /// useQueryParams is ignored, so the OAuth parameters always go in the Authorization
        /// header. Chilkat puts them in the query string when it is true.
        /// </summary>
        public bool SetAuthOAuth1(OAuth1 authProvider, bool useQueryParams)
        {
            m_oauth1 = authProvider;
            return true;
        }

        public bool SetAuthAws(AuthAws authProvider)
        {
            m_aws = authProvider;
            return true;
        }

        public bool SetAuthGoogle(AuthGoogle authProvider)
        {
            return !string.IsNullOrEmpty(authProvider.AccessToken) && AddHeader("Authorization", "Bearer " + authProvider.AccessToken);
        }

        public bool AddHeader(string name, string value)
        {
            m_headers[name] = value;
            return true;
        }

        public bool AddQueryParam(string name, string value)
        {
            m_query.Add(new KeyValuePair<string, string>(name, value));
            return true;
        }

        public bool ClearAllParts()
        {
            m_headers.Clear();
            m_query.Clear();
            return true;
        }

        public string FullRequestString(string httpVerb, string uriPath, string bodyText)
        {
            return Send(httpVerb, uriPath + QueryString("?"), bodyText, "application/json");
        }

        public string FullRequestNoBody(string httpVerb, string uriPath)
        {
            return Send(httpVerb, uriPath + QueryString("?"), null, null);
        }

        public string FullRequestFormUrlEncoded(string httpVerb, string uriPath)
        {
            return Send(httpVerb, uriPath, QueryString(""), "application/x-www-form-urlencoded");
        }

        private string QueryString(string prefix)
        {
            return m_query.Count == 0 ? "" : prefix + string.Join("&", m_query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        private string Send(string httpVerb, string uriPath, string body, string contentType)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_baseUrl + uriPath);
                request.Method = httpVerb;
                foreach (KeyValuePair<string, string> header in m_headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = header.Value;
                    else if (header.Key.Equals("Accept", StringComparison.OrdinalIgnoreCase)) request.Accept = header.Value;
                    else request.Headers[header.Key] = header.Value;
                }
                if (m_oauth1 != null)
                {
                    request.Headers["Authorization"] = m_oauth1.AuthorizationHeader(httpVerb, request.RequestUri);
                }
                byte[] bodyBytes = body == null ? null : Encoding.UTF8.GetBytes(body);
                if (m_aws != null)
                {
                    SignAws(request, bodyBytes ?? new byte[0]);
                }
                string text = HttpRequestSender.Send(request, bodyBytes, contentType, out int statusCode, out string error);
                return Done(statusCode, text, error);
            }
            catch (Exception e)
            {
                return Done(0, null, e.Message);
            }
        }

        private string Done(int statusCode, string text, string error)
        {
            ResponseStatusCode = statusCode;
            LastErrorText = error ?? "";
            return text;
        }

        /// <summary>AWS Signature Version 4 for the request, signed headers host and x-amz-date.</summary>
        private void SignAws(HttpWebRequest request, byte[] body)
        {
            DateTime now = DateTime.UtcNow;
            string amzDate = now.ToString("yyyyMMddTHHmmssZ");
            string day = now.ToString("yyyyMMdd");
            string scope = day + "/" + m_aws.Region + "/" + m_aws.ServiceName + "/aws4_request";
            string query = string.Join("&", request.RequestUri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(q => q, StringComparer.Ordinal));
            string canonical = request.Method + "\n" + request.RequestUri.AbsolutePath + "\n" + query + "\nhost:" + request.RequestUri.Authority
                + "\nx-amz-date:" + amzDate + "\n\nhost;x-amz-date\n" + Hex(Sha256(body));
            string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(Sha256(Encoding.UTF8.GetBytes(canonical)));
            byte[] key = Encoding.UTF8.GetBytes("AWS4" + m_aws.SecretKey);
            foreach (string part in new[] { day, m_aws.Region, m_aws.ServiceName, "aws4_request", toSign })
            {
                using (HMACSHA256 hmac = new HMACSHA256(key))
                {
                    key = hmac.ComputeHash(Encoding.UTF8.GetBytes(part));
                }
            }
            request.Headers["x-amz-date"] = amzDate;
            request.Headers["Authorization"] = "AWS4-HMAC-SHA256 Credential=" + m_aws.AccessKey + "/" + scope + ", SignedHeaders=host;x-amz-date, Signature=" + Hex(key);
        }

        private static byte[] Sha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(data);
            }
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>Sends one HttpWebRequest and reads the body, whatever the status.</summary>
    internal static class HttpRequestSender
    {
        internal static string Send(HttpWebRequest request, byte[] body, string contentType, out int statusCode, out string error)
        {
            error = null;
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
                error = e.Message;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                statusCode = (int)response.StatusCode;
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Holds nothing here, while Chilkat's HttpRequest carries a request's verb, path, headers and
    /// parameters.
    /// </summary>
    public class HttpRequest
    {
    }

    public class HttpResponse
    {
        public string BodyStr { get; internal set; }
        public int StatusCode { get; internal set; }
    }

    /// <summary>A plain HTTP client: each call sends one request to a full URL.</summary>
    public class Http
    {
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Accept { get; set; }
        public string AuthToken { get; set; }
        public bool OAuth1 { get; set; }
        public string OAuthConsumerKey { get; set; }
        public string OAuthConsumerSecret { get; set; }
        public string OAuthCallback { get; set; }

        public void SetRequestHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        public HttpResponse QuickRequest(string verb, string url)
        {
            return Send(verb, url, null);
        }

        /// <summary>
        /// The request argument is ignored and an empty body is sent, whereas Chilkat sends the
        /// request's parameters URL-encoded as the body.
        /// </summary>
        public HttpResponse PostUrlEncoded(string url, HttpRequest request)
        {
            return Send("POST", url, new byte[0]);
        }

        /// <summary>Sends textData as the body of a request with any verb; md5 and gzip are not offered here.</summary>
        public HttpResponse PText(string verb, string url, string textData, string charset, string contentType, bool md5, bool gzip)
        {
            // Asking for md5 or gzip throws here, while Chilkat adds a Content-MD5 header or
            // compresses the body.
            if (md5 || gzip) throw new NotSupportedException("PText: md5 and gzip are not offered by this stand-in");
            return Send(verb, url, Encoding.GetEncoding(charset).GetBytes(textData), contentType);
        }

        private HttpResponse Send(string verb, string url, byte[] body, string contentType = "application/x-www-form-urlencoded")
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = verb;
                if (Accept != null) request.Accept = Accept;
                foreach (KeyValuePair<string, string> header in m_headers)
                {
                    request.Headers[header.Key] = header.Value;
                }
                if (!string.IsNullOrEmpty(AuthToken))
                {
                    request.Headers["Authorization"] = "Bearer " + AuthToken;
                }
                if (OAuth1)
                {
                    Chilkat.OAuth1 oauth = new Chilkat.OAuth1 { ConsumerKey = OAuthConsumerKey, ConsumerSecret = OAuthConsumerSecret };
                    oauth.AddParam("oauth_callback", OAuthCallback ?? "");
                    oauth.GenNonce(16);
                    request.Headers["Authorization"] = oauth.AuthorizationHeader(verb, request.RequestUri);
                }
                string text = HttpRequestSender.Send(request, body, contentType, out int statusCode, out string error);
                return new HttpResponse { BodyStr = text, StatusCode = statusCode };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
