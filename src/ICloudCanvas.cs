/*
 * Declares the client contract for identity, credentials, signing, resource mappings and events,
 * plus an event handler delegate taking an EventContext and a callback delegate taking a
 * ServiceRequest.
 */
namespace CloudCanvas
{
    using System.Threading.Tasks;
    public delegate void EventHandler (EventContext eventContext);
    public interface ICloudCanvas
    {
        bool GetCognitoCredentials();
        bool Initialized();
        Task<bool> ResetIdentity();
        string GetIdentityId();
        string GetMapping(string logicalResourceName);
        Credentials GetCredentials();
        Signing CreateSigning();
        Mappings GetMappings();
        bool RegisterEventHandler(CloudCanvasEvents.EventId eventId, EventHandler handler);
        bool FireEvent(CloudCanvasEvents.EventId eventId, int valueContext = 0, string stringContext = null);
    }
    public delegate void ResponseCallback(ServiceRequest request);
}
