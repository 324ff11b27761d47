/*
 * String constants shared by the library: the name of the data folder under the application
 * directory, and the header names used when signing requests.
 */
namespace CloudCanvas
{
    public abstract class CloudCanvasConstants
    {
        public const string CloudCanvasDataFolder = "CloudCanvas";

        // Used for Signing
        public const string XAmzAlgorithmHeader = "x-amz-algorithm";
        public const string XAmzSignatureHeader = "x-amz-signature";
        public const string XAmzCredentialHeader = "x-amz-credential";
        public const string ContentEncoding = "Content-Encoding";
        public const string ContentType = "Content-Type";

    }
}
