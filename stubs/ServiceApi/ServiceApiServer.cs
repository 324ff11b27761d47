// Stand-in for the two deployed services of the game (the defect reporter and the metric
// service), which are not rebuilt here: a plain HttpListener on loopback that serves the paths of
// the request classes under /defectreporter and /metric, answering from what it was sent and what
// it holds. It checks that a request is signed (Signature Version 4) but does not verify it.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceApi
{
    public class ServiceApiServer
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly JObject ClientContext = new JObject
        {
            ["priorities"] = new JArray("crash", "session", "gameplay"),
            ["filters"] = new JArray(new JObject { ["event"] = "heartbeat", ["attributes"] = new JArray("platform") }),
            ["max_buffer_size_in_bytes"] = 65536,
            ["flush_interval_sec"] = 60
        };
        private JToken _clientConfiguration = new JArray();

        /// <summary>
        /// Produced messages by the place where each was kept: the payload and its query values.
        /// </summary>
        public readonly ConcurrentDictionary<string, JObject> Messages = new ConcurrentDictionary<string, JObject>();

        public ServiceApiServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/";
            new ServiceApiServer(prefix);
            Console.WriteLine("Service stand-in listening on " + prefix + "defectreporter and " + prefix + "metric; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var request = context.Request;
                string body = new StreamReader(request.InputStream).ReadToEnd();
                int status = 200;
                JToken answer;
                string authorization = request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("AWS4-HMAC-SHA256 "))
                {
                    status = 403;
                    answer = Error("the request is not signed");
                }
                else
                {
                    try
                    {
                        answer = Answer(request, body);
                    }
                    catch (Exception e)
                    {
                        status = 400;
                        answer = Error(e.Message);
                    }
                    if (answer == null)
                    {
                        status = 404;
                        answer = Error("no such path: " + request.HttpMethod + " " + request.Url.AbsolutePath);
                    }
                }
                byte[] reply = Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private static JObject Error(string message)
        {
            return new JObject { ["errorMessage"] = message };
        }

        private JToken Answer(HttpListenerRequest request, string body)
        {
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /defectreporter/service/status":
                case "GET /metric/service/status":
                    return new JObject { ["status"] = "online" };
                case "PUT /defectreporter/clientconfiguration":
                    _clientConfiguration = JObject.Parse(body)["clientConfiguration"];
                    return new JObject { ["status"] = "success" };
                case "GET /defectreporter/clientconfiguration":
                    return new JObject { ["clientConfiguration"] = _clientConfiguration };
                case "POST /defectreporter/service/upload":
                    var asked = JObject.Parse(body);
                    return new JObject
                    {
                        ["Url"] = new Uri(request.Url, "/defectreporter/uploads/").ToString(),
                        ["EncryptedPresignedPostFieldsArray"] = PostFields((int)asked["NumberOfEncryptedPosts"], true),
                        ["UnencryptedPresignedPostFieldsArray"] = PostFields((int)asked["NumberOfUnencryptedPosts"], false)
                    };
                case "GET /metric/clientcontext":
                    return ClientContext;
                case "POST /metric/producer/produce/message":
                    string place = "messages/" + Guid.NewGuid();
                    var message = new JObject { ["payload"] = JObject.Parse(body) };
                    foreach (string name in new[] { "sensitivity_type", "compression_mode", "payload_type" })
                    {
                        message[name] = request.QueryString[name];
                    }
                    Messages[place] = message;
                    return new JObject { ["PhysicalResourceId"] = place, ["StatusCode"] = 200 };
                default:
                    return null;
            }
        }

        private static JArray PostFields(int count, bool encrypted)
        {
            var fieldSets = new JArray();
            for (int i = 0; i < count; i++)
            {
                var fields = new JObject
                {
                    ["Key"] = "uploads/" + Guid.NewGuid(),
                    ["AmzAlgorithm"] = "AWS4-HMAC-SHA256",
                    ["AmzDate"] = DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ")
                };
                if (encrypted)
                {
                    fields["AmzServerSideEncryption"] = "AES256";
                }
                fieldSets.Add(fields);
            }
            return fieldSets;
        }
    }
}
