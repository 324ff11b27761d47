/*
 * Checks the container's shared CloudCanvas: identity and region at start, mapping lookups, event
 * dispatch, identity reset, a start with no mapped identity pool, the narrower plugin interface,
 * and Logging's two outputs. Every test resolves the same instance. Some tests change its identity
 * or rewrite the mappings file on disk, which is why parallel runs are turned off for the
 * assembly. Tests that edit shared state put it back in finally blocks.
 */
using Autofac;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

// The tests share the container's one CloudCanvas, and some of them reset its identity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudCanvas.Test
{
    public class CloudCanvasContainerTest : AbstractCloudCanvasTest
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, but each one resolves the same shared
        /// object.
        /// </summary>
        private readonly ICloudCanvas _cloudCanvas = CloudCanvasContainer.Instance.Resolve<ICloudCanvas>();

        [Fact]
        public void StartsWithAnIdentityInThePoolsRegion()
        {
            Assert.True(_cloudCanvas.Initialized());
            Assert.Same(_cloudCanvas, CloudCanvas.DirectInstance);
            // The identity id has the form region, colon, unique id, as CognitoAWSCredentials
            // builds it from the pool's region.
            Assert.StartsWith(_cloudCanvas.GetMapping("region") + ":", _cloudCanvas.GetIdentityId());
        }

        [Fact]
        public async Task MappingsFileWinsOverTheBuiltInSet()
        {
            const string service = "CloudGemDefectReporter.ServiceApi";
            var mappings = _cloudCanvas.GetMappings();
            var file = JObject.Parse(File.ReadAllText(mappings.GetMappingsFilePath()));
            // The PhysicalResourceId written in the mappings file is what GetMapping must return
            // for the service.
            Assert.Equal((string)file["LogicalMappings"][service]["PhysicalResourceId"], _cloudCanvas.GetMapping(service));

            // An empty temporary folder has no mappings file, yet Load still succeeds with the
            // built-in set, whose service address differs from the file's.
            var builtIn = new Mappings(Directory.CreateTempSubdirectory().FullName);
            Assert.True(await builtIn.Load());
            Assert.Equal("us-west-2", builtIn.GetMapping("region"));
            Assert.NotEqual(builtIn.GetMapping(service), _cloudCanvas.GetMapping(service));
            // An unknown name gives an empty string, not null.
            Assert.Equal("", _cloudCanvas.GetMapping("NoSuchResource"));
        }

        [Fact]
        public async Task BrokenMappingsFileFailsTheLoad()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Truncated JSON makes Load return false instead of throwing.
            File.WriteAllText(Path.Combine(folder, "mappings.json"), "{ \"LogicalMappings\": ");
            Assert.False(await new Mappings(folder).Load());
        }

        [Fact]
        public void FiredEventReachesTheHandlersOfItsId()
        {
            EventContext received = null;
            bool otherCalled = false;
            // These handlers stay registered on the shared instance for the rest of the run, since
            // nothing removes them.
            _cloudCanvas.RegisterEventHandler(CloudCanvasEvents.EventId.EVENT_INITIALIZED, context => received = context);
            _cloudCanvas.RegisterEventHandler(CloudCanvasEvents.EventId.IDENTITY_RECEIVED, context => otherCalled = true);

            // FireEvent calls handlers before it returns, so the asserts can read the captured
            // context straight away.
            _cloudCanvas.FireEvent(CloudCanvasEvents.EventId.EVENT_INITIALIZED, 7, "seven");

            Assert.Equal(CloudCanvasEvents.EventId.EVENT_INITIALIZED, received.EventId);
            Assert.Equal(7, received.ContextValue);
            Assert.Equal("seven", received.ContextString);
            Assert.False(otherCalled);
        }

        [Fact]
        public async Task ResetIdentityHandsOutANewIdentityAndKeys()
        {
            string received = null;
            // The handler records ContextString, which for IDENTITY_RECEIVED carries the identity
            // id.
            _cloudCanvas.RegisterEventHandler(CloudCanvasEvents.EventId.IDENTITY_RECEIVED, context => received = context.ContextString);
            string before = _cloudCanvas.GetIdentityId();

            // The new id must have been delivered to the handler by the time the reset task
            // completes.
            Assert.True(await _cloudCanvas.ResetIdentity());

            Assert.NotEqual(before, received);
            Assert.Equal(received, _cloudCanvas.GetIdentityId());
            var credentials = _cloudCanvas.GetCredentials();
            Assert.NotEmpty(credentials.GetAccessKey());
            Assert.NotEmpty(credentials.GetSecretKey());
            Assert.NotEmpty(credentials.GetToken());
        }

        [Fact]
        public void WithoutAMappedPoolThereIsNoIdentityAndNoKeys()
        {
            string path = _cloudCanvas.GetMappings().GetMappingsFilePath();
            string mappings = File.ReadAllText(path);
            var withoutPool = JObject.Parse(mappings);
            ((JObject)withoutPool["LogicalMappings"]).Remove("PlayerAccessIdentityPool");
            File.WriteAllText(path, withoutPool.ToString());
            try
            {
                var unmapped = new CloudCanvas();
                WaitFor(unmapped.Initialized);
                // Initialization finishes even without a pool, leaving the identity id and the
                // access key null.
                Assert.True(unmapped.Initialized());
                Assert.Null(unmapped.GetIdentityId());
                Assert.Null(unmapped.GetCredentials().GetAccessKey());
            }
            finally
            {
                // Restored even when an assert fails, so later tests find the pool mapped again.
                File.WriteAllText(path, mappings);
                // The newest instance becomes DirectInstance; hand it back to the container's.
                typeof(CloudCanvas).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _cloudCanvas);
            }
        }

        [Fact]
        public void NarrowInterfaceResetsAndMaps()
        {
            // The narrow interface resolves to the same object; its ResetIdentity returns a bool
            // directly instead of a task.
            var plugin = CloudCanvasContainer.Instance.Resolve<Plugin.CloudCanvas.ICloudCanvas>();
            Assert.Same(_cloudCanvas, plugin);
            Assert.True(plugin.ResetIdentity());
            Assert.True(_cloudCanvas.Initialized());
            Assert.Equal(_cloudCanvas.GetMapping("region"), plugin.GetMapping("region"));
        }

        [Fact]
        public void LoggingWritesToTheConsoleAndSerilog()
        {
            var sink = new CollectingSink();
            // Replaces the global Serilog logger with one at Debug level writing into the
            // collecting sink, so debug events reach it.
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(sink).CreateLogger();
            var console = new StringWriter();
            var standardOut = Console.Out;
            // Console output is captured and restored in finally so that later tests write to the
            // real console.
            Console.SetOut(console);
            try
            {
                Logging.Debug("debug line");
                Logging.Warning("warning line");
                Logging.Error("error line", new InvalidOperationException("first cause"));
                // The braced message is checked only in the console text, where it must appear
                // literally.
                Logging.Error("error {braced} line", new InvalidOperationException("second cause"));
            }
            finally
            {
                Console.SetOut(standardOut);
                Log.CloseAndFlush();
            }
            // MessageTemplate.Text is the raw template, so the comparison does not depend on
            // rendering.
            var logged = sink.Events.Select(e => e.Level + " " + e.MessageTemplate.Text).ToList();
            Assert.Contains("Debug debug line", logged);
            Assert.Contains("Warning warning line", logged);
            Assert.Contains("Error error line", logged);
            Assert.Contains("debug line", console.ToString());
            Assert.Contains("warning line", console.ToString());
            Assert.Contains("error line", console.ToString());
            Assert.Contains("first cause", console.ToString());
            Assert.Contains("error {braced} line", console.ToString());
        }

        /// <summary>
        /// A concurrent queue lets the sink take events from any thread the logger emits on.
        /// </summary>
        private class CollectingSink : ILogEventSink
        {
            public readonly ConcurrentQueue<LogEvent> Events = new ConcurrentQueue<LogEvent>();

            public void Emit(LogEvent logEvent)
            {
                Events.Enqueue(logEvent);
            }
        }
    }
}
