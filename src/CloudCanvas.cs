/*
 * Creates and connects the mappings, credentials and events objects, then starts loading in the
 * background as soon as it is built. The constructor creates the shared CloudCanvasEvents, a
 * Mappings object for the data folder beside the application, and a Credentials object that reads
 * those mappings and raises events through the same sink. DoInitialization then runs on a pool
 * thread: it loads the mappings, resets the Cognito identity and raises EVENT_INITIALIZED.
 * Initialized reports when that has finished, and GetIdentityId returns null until then.
 */
using Autofac;
using Amazon.Runtime;
using Amazon.Util;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CloudCanvas
{
    public class CloudCanvas : ICloudCanvas, Plugin.CloudCanvas.ICloudCanvas
    {
        public string DataPath { get; private set; }
        /// <summary>
        /// Set true at the end of DoInitialization and after each ResetIdentity. Read by
        /// Initialized and GetIdentityId.
        /// </summary>
        public bool _initialized { get; private set; }

        /// <summary>
        /// Each constructor call overwrites this, so DirectInstance returns the most recently built
        /// object. The container registers the class as a single instance.
        /// </summary>
        private static CloudCanvas _instance;
        private Mappings _mappings;
        private Credentials _credentials;
        private CloudCanvasEvents _events;

        public static CloudCanvas DirectInstance
        {
            get { return _instance; }
        }

        public CloudCanvas()
        {
            DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CloudCanvasConstants.CloudCanvasDataFolder);
            _instance = this;
            _events = new CloudCanvasEvents();
            _mappings = new Mappings(DataPath);
            _credentials = new Credentials(_mappings, _events);
            // The task is not awaited and its result is not observed, so the constructor returns
            // before the mappings are loaded.
            Task.Run(() => { return DoInitialization(); });
        }

        public bool Initialized()
        {
            return _initialized;
        }

        async Task<bool> DoInitialization()
        {
            // ContinueWith starts ResetIdentity once the load ends, whether or not the load
            // succeeded. The load's result is not checked here; ResetIdentity returns false by
            // itself if the mappings it needs are empty. The await yields the inner Task<bool>,
            // which is awaited on the next line.
            var identityReset = await LoadMappings().ContinueWith(mappingsLoad => { return ResetIdentity(); });
            bool identitySucceed = await identityReset;
            _initialized = true;
            // A context value of 1 means the identity reset succeeded and 0 means it failed.
            _events.Event(CloudCanvasEvents.EventId.EVENT_INITIALIZED, identitySucceed ? 1 : 0, null);

            return identitySucceed;
        }

        public string GetIdentityId()
        {
            if (!_initialized)
            {
                return null;
            }
            try
            {
                var cognitoCreds = _credentials.GetCredentials();
                // Null when Credentials has not built Cognito credentials yet; in that case
                // GetCredentials has just started a reset in the background.
                return cognitoCreds?.GetIdentityId();
            }
            catch (AmazonServiceException ase)
            {
                Logging.Debug(String.Format("Failed to get the credentials due to a AmazonServiceException. {0}", ase));
            }

            return null;
        }

        public bool FireEvent(CloudCanvasEvents.EventId eventId, int contextValue, string contextString)
        {
            _events.Event(eventId, contextValue, contextString);
            return true;
        }
        
        async Task<bool> LoadMappings()
        {
            return await _mappings.Load();
        }

        public string GetMapping(string logicalResourceName)
        {
            return _mappings.GetMapping(logicalResourceName);
        }

        public bool GetCognitoCredentials()
        {
            return true;
        }

        public async Task<bool> ResetIdentity()
        {
            // Cleared while the identity is replaced and set back once the reset has finished,
            // whatever its result, as DoInitialization does.
            _initialized = false;
            bool result = await _credentials.ResetIdentity();
            _initialized = true;
            return result;
        }

        bool Plugin.CloudCanvas.ICloudCanvas.ResetIdentity()
        {
            // Blocks the calling thread until the async reset completes, for callers that use the
            // synchronous plugin interface.
            return ResetIdentity().Result;
        }
        
        public Credentials GetCredentials()
        {
            return _credentials;
        }
        
        public Mappings GetMappings()
        {
            return _mappings;
        }
        
        public Signing CreateSigning()
        {
            var signing = new Signing(_credentials);
            return signing;
        }

        public bool RegisterEventHandler(CloudCanvasEvents.EventId eventId, EventHandler handler)
        {
            return _events.RegisterEventHandler(eventId, handler);
        }
    }
}
