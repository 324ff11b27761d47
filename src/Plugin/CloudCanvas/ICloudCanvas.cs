/*
 * Declares a narrower identity and mapping contract whose ResetIdentity returns bool directly.
 */
namespace Plugin.CloudCanvas
{
    public interface ICloudCanvas
    {
        bool GetCognitoCredentials();
        bool ResetIdentity();
        string GetMapping(string logicalResourceName);
    }
}
