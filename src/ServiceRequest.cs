using Autofac;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CloudCanvas
{
    /// <summary>
    /// One call to a deployed service: sent to the mapping of GetLogicalServiceName() followed by
    /// the path and the query, signed with the container's credentials.
    /// </summary>
    public abstract class ServiceRequest
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly HttpMethod _method;
        private readonly string _path;
        private readonly StringBuilder _query = new StringBuilder();

        /// <summary>
        /// Status of the reply; zero until a reply has come.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        protected ServiceRequest(HttpMethod method, string path)
        {
            _method = method;
            _path = path;
        }

        public abstract string GetLogicalServiceName();

        public virtual bool ResolveQueryParameters()
        {
            return true;
        }

        public virtual bool AddRequestBody()
        {
            return true;
        }

        /// <summary>
        /// Appends the pair URL-encoded; a null value is left out.
        /// </summary>
        protected void AddQueryString(string name, string value)
        {
            if (value == null)
            {
                return;
            }
            _query.Append(_query.Length == 0 ? "?" : "&");
            _query.Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(value));
        }

        protected abstract HttpContent GetRequestContent();

        protected abstract bool ParseResponseContent(string content);

        /// <summary>
        /// Sends the request; true when a success reply was parsed. The callback, when given, gets
        /// this request once it has finished, whatever the result.
        /// </summary>
        public async Task<bool> Execute(ResponseCallback callback)
        {
            bool result = await Send();
            callback?.Invoke(this);
            return result;
        }

        private async Task<bool> Send()
        {
            var cloudCanvas = CloudCanvasContainer.Instance.Resolve<ICloudCanvas>();
            string serviceUrl = cloudCanvas.GetMapping(GetLogicalServiceName());
            if (serviceUrl.Length == 0)
            {
                Logging.Warning(String.Format("No mapping for {0}; the request was not sent.", GetLogicalServiceName()));
                return false;
            }
            ResolveQueryParameters();
            AddRequestBody();
            var httpRequest = new HttpRequestMessage(_method, serviceUrl + _path + _query);
            httpRequest.Content = GetRequestContent();
            // Service name of API Gateway, as in the scope example of Signing.GetScopeString.
            cloudCanvas.CreateSigning().Sign(httpRequest, "execute-api", cloudCanvas.GetMapping("region"));
            try
            {
                using (var response = await _httpClient.SendAsync(httpRequest))
                {
                    StatusCode = response.StatusCode;
                    string content = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        Logging.Warning(String.Format("{0} {1} failed with status {2}: {3}", _method, httpRequest.RequestUri, (int)StatusCode, content));
                        return false;
                    }
                    return ParseResponseContent(content);
                }
            }
            catch (HttpRequestException e)
            {
                Logging.Warning(String.Format("{0} {1} could not reach the server: {2}", _method, httpRequest.RequestUri, e.Message));
                return false;
            }
        }
    }

    /// <summary>
    /// A request whose body is the JSON written to GetJsonWriter() and whose reply is JSON.
    /// </summary>
    public abstract class JsonServiceRequest : ServiceRequest
    {
        private StringWriter _body;
        private JsonTextWriter _jsonWriter;

        protected JsonServiceRequest(HttpMethod method, string path) : base(method, path)
        {
        }

        protected JsonWriter GetJsonWriter()
        {
            if (_jsonWriter == null)
            {
                _body = new StringWriter();
                _jsonWriter = new JsonTextWriter(_body);
            }
            return _jsonWriter;
        }

        /// <summary>
        /// Handed a reader over the reply body, positioned before the result object.
        /// </summary>
        public abstract bool ParseResponse(JsonTextReader jsonReader);

        protected override HttpContent GetRequestContent()
        {
            if (_jsonWriter == null)
            {
                return null;
            }
            _jsonWriter.Flush();
            return new StringContent(_body.ToString(), Encoding.UTF8, "application/json");
        }

        protected override bool ParseResponseContent(string content)
        {
            using (var jsonReader = new JsonTextReader(new StringReader(content)))
            {
                return ParseResponse(jsonReader);
            }
        }
    }
}
