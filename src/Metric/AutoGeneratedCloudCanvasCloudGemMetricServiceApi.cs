/*
 * Models the JSON of a metric service and three requests against it: a status check, a client
 * context fetch and a metric send. Payload and ProduceResponse follow the writer and token-loop
 * pattern of the defect reporter models. ClientContext instead loads the whole reply object at
 * once and keeps each property as a JToken under its name. SendMetricToSQSRequest is the only
 * request that adds query parameters: its three string settings go into the query and the Payload
 * goes into the body.
 */
namespace CloudCanvas.Metric
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    // The same model as the defect reporter's; only the service name of the request differs.
    using ServiceStatus = global::CloudCanvas.DefectReporter.ServiceStatus;
    /// <summary>
    /// Client context of the metric service. Its properties are not named here, so every property
    /// of the reply is kept by name, nested arrays and objects included.
    /// </summary>
    public class ClientContext : System.Collections.Generic.Dictionary<string, JToken>
    {
        public ClientContext()
        {
        }
        /// <summary>
        /// JObject.Load reads from the reader's position, calling Read first if nothing has been
        /// read, and throws JsonReaderException if the value there is not an object. Setting
        /// entries through the indexer overwrites an existing key, so a second reply replaces the
        /// keys it has and leaves the others. For {"a":1,"b":[2]} the entries are a holding 1 and b
        /// holding the array token.
        /// </summary>
        public bool ParseResponse(JsonReader jsonReader)
        {
            foreach (JProperty property in JObject.Load(jsonReader).Properties())
            {
                this[property.Name] = property.Value;
            }
            return true;
        }
    }
    /// <summary>
    /// Metric data sent as the body of SendMetricToSQSRequest.
    /// </summary>
    public class Payload
    {
        public string _data;
        
        public Payload()
        {
        }
        /// <summary>
        /// Writes {"data": ...} with the string as given; a null _data goes out as a JSON null.
        /// </summary>
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("data");
            jsonWriter.WriteValue(_data);
            jsonWriter.WriteEndObject();
        }
    }
    /// <summary>
    /// Reply of SendMetricToSQSRequest: a PhysicalResourceId string and an integer StatusCode.
    /// _StatusCode stays 0 if the reply omits it.
    /// </summary>
    public class ProduceResponse
    {
        public string _PhysicalResourceId;
        public int _StatusCode;
        
        public ProduceResponse()
        {
        }
        public void AddRequestBody(JsonWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("PhysicalResourceId");
            jsonWriter.WriteValue(_PhysicalResourceId);
            jsonWriter.WritePropertyName("StatusCode");
            jsonWriter.WriteValue(_StatusCode);
            jsonWriter.WriteEndObject();
        }
        
        public bool ParseResponse(JsonReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if(jsonReader.TokenType == JsonToken.EndObject)
                    break;
                if(jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value.ToString();
                    if (currentProperty == "PhysicalResourceId")
                    {
                        _PhysicalResourceId = jsonReader.ReadAsString();
                        continue;
                    }
                    if (currentProperty == "StatusCode")
                    {
                        // A JSON null for StatusCode makes .Value throw InvalidOperationException.
                        _StatusCode = jsonReader.ReadAsInt32().Value;
                        continue;
                    }
                }
            }
            return true;
        }
    }
        /// <summary>
        /// GET /service/status; the reply fills the shared ServiceStatus model in _Result.
        /// </summary>
        public class GetServiceStatusRequest : JsonServiceRequest
        {
            public ServiceStatus _Result;
            public GetServiceStatusRequest() : base(System.Net.Http.HttpMethod.Get, "/service/status")
            {
                _Result = new ServiceStatus();
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemMetric.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
        /// <summary>
        /// GET /clientcontext. The reply must be a JSON object, since ClientContext loads it with
        /// JObject.Load.
        /// </summary>
        public class GetClientContextDataRequest : JsonServiceRequest
        {
            public ClientContext _Result;
            public GetClientContextDataRequest() : base(System.Net.Http.HttpMethod.Get, "/clientcontext")
            {
                _Result = new ClientContext();
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemMetric.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
        /// <summary>
        /// POSTs a Payload to /producer/produce/message with three query settings and reads a
        /// ProduceResponse. Set _data._data and the three strings before the request runs.
        /// </summary>
        public class SendMetricToSQSRequest : JsonServiceRequest
        {
            public Payload _data;
            public string _sensitivity_type;
            public string _compression_mode;
            public string _payload_type;
            public ProduceResponse _Result;
            public SendMetricToSQSRequest() : base(System.Net.Http.HttpMethod.Post, "/producer/produce/message")
            {
                _data = new Payload();
                _Result = new ProduceResponse();
            }
            /// <summary>
            /// Adds the three settings in this order from the current field values, then returns
            /// true.
            /// </summary>
            public override bool ResolveQueryParameters()
            {
                AddQueryString("sensitivity_type", _sensitivity_type);
                AddQueryString("compression_mode", _compression_mode);
                AddQueryString("payload_type", _payload_type);
                return true;
            }
            /// <summary>
            /// The body is only the Payload object; the three settings above do not appear in it.
            /// </summary>
            public override bool AddRequestBody()
            {
                JsonWriter jsonWriter = GetJsonWriter();
                _data.AddRequestBody(jsonWriter);
                return true;
            }
            public override string GetLogicalServiceName()
            {
                return "CloudGemMetric.ServiceApi";
            }
            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                _Result.ParseResponse(jsonReader);
                return true;
            }
        }
}
