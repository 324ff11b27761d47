// Uses the library as a game or tool would. Start the service stand-in first (see README.md).
using Autofac;
using CloudCanvas;
using DefectReporter = CloudCanvas.DefectReporter;
using Metric = CloudCanvas.Metric;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;

// The container hands out one shared instance; the tests assert it is the same object as
// CloudCanvas.DirectInstance, which the save path at the end reads.
var cloudCanvas = CloudCanvasContainer.Instance.Resolve<ICloudCanvas>();
// Handlers run on the thread that fires the event; ContextValue 1 is taken as identity received
// and any other value as failure.
cloudCanvas.RegisterEventHandler(CloudCanvasEvents.EventId.EVENT_INITIALIZED,
    context => Console.WriteLine("EVENT_INITIALIZED: " + (context.ContextValue == 1 ? "identity received" : "identity failed")));
// Polls every 100 ms with no time limit. Initialized also turns true when no identity could be
// had, as the test without a mapped pool shows, so the id printed next may be null.
while (!cloudCanvas.Initialized())
{
    Thread.Sleep(100);
}
Console.WriteLine("Identity id: " + cloudCanvas.GetIdentityId());
// GetMapping gives an empty string for an unknown name, and a request to a service mapped that way
// is logged and not sent.
Console.WriteLine("Defect reporter at: " + cloudCanvas.GetMapping("CloudGemDefectReporter.ServiceApi"));

var defectStatus = new DefectReporter.GetServiceStatusRequest();
// False when the service has no mapping, answers with a non-success status or cannot be reached;
// in that case the program stops here.
if (!await defectStatus.Execute(request => Console.WriteLine("Defect reporter status: " + defectStatus._Result._status)))
{
    Console.WriteLine("The services did not answer: start the stand-in with 'dotnet run --project stubs/ServiceApi'.");
    return;
}

var put = new DefectReporter.PutClientconfigurationRequest();
var field = new DefectReporter.CustomField { _title = "Severity", _type = "predefined" };
field._predefines.AddRange(new[] { "low", "high" });
put._client_configuration._clientConfiguration.Add(field);
await put.Execute(request => Console.WriteLine("Put client configuration: " + put._Result._status));

var get = new DefectReporter.GetClientconfigurationRequest();
await get.Execute(null);
foreach (var configured in get._Result._clientConfiguration)
{
    Console.WriteLine("Client configuration field: " + configured._title + " [" + string.Join(", ", configured._predefines) + "]");
}

var upload = new DefectReporter.PostServiceUploadRequest();
// One post of each kind is asked for, so each returned field array holds one entry and index 0
// below exists.
upload._request_content._NumberOfEncryptedPosts = 1;
upload._request_content._NumberOfUnencryptedPosts = 1;
await upload.Execute(null);
Console.WriteLine("Upload to " + upload._Result._Url + " with key " + upload._Result._EncryptedPresignedPostFieldsArray[0]._Key
    + " and key " + upload._Result._UnencryptedPresignedPostFieldsArray[0]._Key);

var metricStatus = new Metric.GetServiceStatusRequest();
await metricStatus.Execute(null);
Console.WriteLine("Metric status: " + metricStatus._Result._status);

var clientContext = new Metric.GetClientContextDataRequest();
await clientContext.Execute(null);
Console.WriteLine("Client context: " + string.Join(", ", clientContext._Result.Keys));

var send = new Metric.SendMetricToSQSRequest();
// A CSV header row and one data row, such as "example start,Unix" on Linux or macOS.
send._data._data = "event,platform\nexample start," + Environment.OSVersion.Platform;
send._sensitivity_type = "Insensitive";
send._compression_mode = "NoCompression";
send._payload_type = "CSV";
await send.Execute(null);
Console.WriteLine("Metric kept at " + send._Result._PhysicalResourceId + " with status " + send._Result._StatusCode);

string savePath = Path.Combine(CloudCanvas.CloudCanvas.DirectInstance.DataPath, "settings.json");
// Saved encrypted under the instance's data path; the load reads and decrypts it back, and a
// missing file would load as an empty object.
await UtilFile.SaveToFile(savePath, new JObject { ["volume"] = 7, ["player"] = cloudCanvas.GetIdentityId() });
Console.WriteLine("Saved and loaded back: " + (await UtilFile.LoadObjectFromFile(savePath)).ToString(Newtonsoft.Json.Formatting.None));
