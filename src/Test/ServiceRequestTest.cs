/*
 * Sends each generated request of the defect reporter and metric services to an in-process
 * ServiceApiServer and checks the parsed results. It also checks the false result for an unmapped
 * service and for an unknown path. The server is created once, on the scheme, host and port of the
 * metric service mapping, and kept in a static field shared by all tests of the class. Tests read
 * back what it stored through its ClientContext and Messages.
 */
using Autofac;
using CloudCanvas.DefectReporter;
using CloudCanvas.Metric;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceApi;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace CloudCanvas.Test
{
    /// <summary>
    /// The generated requests of both services, sent to the service stand-in on the address that
    /// the test mappings give.
    /// </summary>
    public class ServiceRequestTest : AbstractCloudCanvasTest
    {
        private static ServiceApiServer _server;

        public ServiceRequestTest()
        {
            var service = new Uri(CloudCanvasContainer.Instance.Resolve<ICloudCanvas>().GetMapping("CloudGemMetric.ServiceApi"));
            // xUnit runs the constructor before every test; ??= builds the server only the first
            // time. GetLeftPart keeps scheme, host and port and drops the path.
            _server ??= new ServiceApiServer(service.GetLeftPart(UriPartial.Authority) + "/");
        }

        /// <summary>
        /// Serializes through a callback so two objects can be compared as JSON text.
        /// </summary>
        private static string Json(Action<JsonWriter> write)
        {
            var text = new StringWriter();
            write(new JsonTextWriter(text));
            return text.ToString();
        }

        [Fact]
        public async Task BothServicesAreOnline()
        {
            var defectReporter = new DefectReporter.GetServiceStatusRequest();
            ServiceRequest finished = null;
            // The callback must receive the very request object that was executed.
            Assert.True(await defectReporter.Execute(request => finished = request));
            Assert.Same(defectReporter, finished);
            Assert.Equal("online", defectReporter._Result._status);

            var metric = new Metric.GetServiceStatusRequest();
            Assert.True(await metric.Execute(null));
            Assert.Equal("online", metric._Result._status);
        }

        [Fact]
        public async Task ClientConfigurationComesBackAsItWasPut()
        {
            var put = new PutClientconfigurationRequest();
            var field = new CustomField { _title = "Severity", _type = "predefined", _multipleSelect = true };
            field._predefines.AddRange(new[] { "low", "high" });
            field._properties.Add(new ObjectFieldProperty { _title = "Detail", _maxChars = 200, _type = "text" });
            put._client_configuration._clientConfiguration.Add(field);
            Assert.True(await put.Execute(null));

            var get = new GetClientconfigurationRequest();
            Assert.True(await get.Execute(null));
            // Both sides are written by the same AddRequestBody method, so equal text means every
            // field matches, nested properties and predefines included.
            Assert.Equal(Json(put._client_configuration.AddRequestBody), Json(get._Result.AddRequestBody));
        }

        [Fact]
        public async Task UploadGivesTheFieldSetsAskedFor()
        {
            var upload = new PostServiceUploadRequest();
            upload._request_content._NumberOfEncryptedPosts = 2;
            upload._request_content._NumberOfUnencryptedPosts = 1;
            Assert.True(await upload.Execute(null));
            Assert.NotNull(upload._Result._Url);
            Assert.Equal(2, upload._Result._EncryptedPresignedPostFieldsArray.Count);
            Assert.Single(upload._Result._UnencryptedPresignedPostFieldsArray);
            // Two encrypted and one unencrypted post give three keys, and three distinct values
            // mean no key is repeated across the arrays.
            Assert.Equal(3, upload._Result._EncryptedPresignedPostFieldsArray.Select(f => f._Key).Concat(upload._Result._UnencryptedPresignedPostFieldsArray.Select(f => f._Key)).Distinct().Count());
        }

        [Fact]
        public async Task ClientContextComesWithItsLists()
        {
            var request = new GetClientContextDataRequest();
            Assert.True(await request.Execute(null));
            // The parsed result, turned back into a JObject, must deeply equal what the server
            // holds.
            Assert.True(JToken.DeepEquals(_server.ClientContext, JObject.FromObject(request._Result)));
        }

        [Fact]
        public async Task MetricIsKeptWithItsQueryValues()
        {
            var send = new SendMetricToSQSRequest();
            send._data._data = "event,platform\nsession start,linux";
            send._sensitivity_type = "Insensitive";
            send._compression_mode = "NoCompression";
            send._payload_type = "CSV";
            Assert.True(await send.Execute(null));
            // This checks the status code carried in the reply body, not the HTTP StatusCode
            // property.
            Assert.Equal(200, send._Result._StatusCode);

            // The server keeps each message under the PhysicalResourceId it returned, together
            // with the query values.
            var kept = _server.Messages[send._Result._PhysicalResourceId];
            Assert.Equal(send._data._data, (string)kept["payload"]["data"]);
            Assert.Equal("Insensitive", (string)kept["sensitivity_type"]);
            Assert.Equal("NoCompression", (string)kept["compression_mode"]);
            Assert.Equal("CSV", (string)kept["payload_type"]);
        }

        [Fact]
        public async Task UnmappedServiceOrUnknownPathGivesFalse()
        {
            // No mapping exists for this name, so Execute logs a warning and returns false without
            // sending.
            Assert.False(await new UnservedRequest("NoSuch.ServiceApi", "/service/status").Execute(null));

            var unknownPath = new UnservedRequest("CloudGemDefectReporter.ServiceApi", "/no/such/path");
            Assert.False(await unknownPath.Execute(null));
            // The server answers 404, which is kept in StatusCode; since that is not a success,
            // the reply is not parsed.
            Assert.Equal(HttpStatusCode.NotFound, unknownPath.StatusCode);
        }

        /// <summary>
        /// No JSON is ever written, so it sends no body, and its parse always succeeds; a false
        /// result can only come from the mapping or the status.
        /// </summary>
        private class UnservedRequest : JsonServiceRequest
        {
            private readonly string _serviceName;

            public UnservedRequest(string serviceName, string path) : base(HttpMethod.Get, path)
            {
                _serviceName = serviceName;
            }

            public override string GetLogicalServiceName()
            {
                return _serviceName;
            }

            public override bool ParseResponse(JsonTextReader jsonReader)
            {
                return true;
            }
        }
    }
}
