/*
 * Holds the Cognito credentials for the player access identity pool and hands out their parts.
 * ResetIdentity reads the pool id and the region from Mappings, builds a new CognitoAWSCredentials
 * object, fetches the credentials and raises IDENTITY_RECEIVED with the identity id.
 * GetCredentials and the key getters return null until a reset has stored an object, and each call
 * made while none exists starts a reset in the background. The mappings must be loaded first,
 * because an empty mapping makes the reset return false.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using System;
using System.Threading.Tasks;

namespace CloudCanvas
{
    public class Credentials
    {
        private Mappings _mappings;
        /// <summary>
        /// Null until ResetIdentity assigns it. Each reset replaces it, even when the fetch that
        /// follows fails.
        /// </summary>
        private CognitoAWSCredentials _credentials;
        private CloudCanvasEvents _events;

        public Credentials(Mappings mappings, CloudCanvasEvents events)
        {
            _mappings = mappings;
            _events = events;
        }
        
        public CognitoAWSCredentials GetCredentials()
        {
            if (_credentials == null)
            {
                // The reset is not awaited, so this call still returns null. A later call sees the
                // new object once the reset has assigned it.
                Task.Run(() => { return ResetIdentity(); });
            }
            return _credentials;
        }
        
        public virtual String GetAccessKey()
        {
            try
            {
                var cognitoCreds = GetCredentials();
                // Null while no credentials exist yet.
                var accessKey = cognitoCreds?.GetCredentials().AccessKey;
                return accessKey;
            }
            catch (AmazonServiceException amazonException)
            {
                Logging.Debug(String.Format("Failed to reset the Cognito Access Key due to a AmazonServiceException. Error:{0}\nStack:{1}", amazonException.Message, amazonException.StackTrace));
            }

            return null;
            
        }
        
        public virtual String GetSecretKey()
        {
            try
            {
                var cognitoCreds = GetCredentials();
                var secretKey = cognitoCreds?.GetCredentials().SecretKey;
                return secretKey;
            }
            catch (AmazonServiceException amazonException)
            {
                Logging.Debug(String.Format("Failed to reset the Cognito Secret Key due to a AmazonServiceException. Error:{0}\nStack:{1}", amazonException.Message, amazonException.StackTrace));
            }

            return null;
        }
        
        public virtual String GetToken()
        {
            try
            {
                var cognitoCreds = GetCredentials();
                var token = cognitoCreds?.GetCredentials().Token;
                return token;
            }
            catch (AmazonServiceException amazonException)
            {
                Logging.Debug(String.Format("Failed to reset the Cognito Token due to a AmazonServiceException. Error:{0}\nStack:{1}", amazonException.Message, amazonException.StackTrace));
            }
            return null;
            
        }

        public async Task<bool> ResetIdentity()
        {
            var physicalId = _mappings.GetMapping("PlayerAccessIdentityPool");
            // GetMapping returns an empty string both when the key is absent and when no mappings
            // are loaded, so the Length == 0 test covers both cases.
            if (physicalId.Length == 0)
            {
                Logging.Debug("Couldn't find anonymous login pool!");
                return false;
            }

            var regionString = _mappings.GetMapping("region");
            if (regionString.Length == 0)
            {
                Logging.Debug("Couldn't find region!");
                return false;
            }

            string identity;
            try
            {

                var regionEndpoint = RegionEndpoint.GetBySystemName(regionString);
                // The new object is stored before the fetch, so GetCredentials returns it even
                // when the fetch below fails.
                _credentials = new CognitoAWSCredentials(physicalId, regionEndpoint);

                var creds = await _credentials.GetCredentialsAsync();

                // An empty access key counts as a failed fetch, even though no exception was
                // thrown.
                if (creds.AccessKey.Length == 0)
                {
                    Logging.Debug("Failed to retrieve credentials from " + physicalId);
                    return false;
                }

                identity = _credentials.GetIdentityId();
                Logging.Debug("Successfully retrieved anonymous credentials from " + physicalId);
            }

            catch (AmazonServiceException amazonException)
            {
                Logging.Debug(String.Format("Failed to reset the Cognito identity due to a AmazonServiceException. Error:{0}\nStack:{1}", amazonException.Message, amazonException.StackTrace));
                return false;
            }

            catch (Exception e)
            {

                Logging.Debug(String.Format("Failed to reset the Cognito identity. Error:{0}\nStack:{1}", e.Message, e.StackTrace));
                return false;
            }

            // The null-conditional call is needed because TestCredentials passes null for events.
            // The event is raised only after a successful fetch, with the identity id as its
            // context string.
            _events?.Event(CloudCanvasEvents.EventId.IDENTITY_RECEIVED, 1, identity);
            
            return true;

        }
    }
}
