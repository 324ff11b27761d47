/*
 * Signs HttpRequestMessage objects with AWS Signature Version 4, using keys copied from
 * Credentials or passed in directly. Sign first adds the host, X-Amz-Date and session-token
 * headers. GetAuthorizationHeader then builds the canonical request from the method, path, sorted
 * query, sorted headers and payload hash. It hashes that into the string to sign and applies HMAC
 * with a key derived from the secret, date, region and service. The signing time and the
 * signed-header list are cached in fields on first use, so an instance carries them from one
 * request to the next.
 */
using Amazon.Util;
using Amazon.Runtime;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Specialized;
using System.Globalization;

namespace CloudCanvas
{
    public class Signing
    {
        private readonly SHA256 _sha256;
        private const string algorithmName = "AWS4-HMAC-SHA256";
        /// <summary>
        /// Set as a side effect of GetCanonicalHeaders and used in the Authorization header, so it
        /// lists the headers of the request canonicalized last.
        /// </summary>
        private string _signedHeaders;
        private String _accessKey;
        private String _secretKey;
        private String _sessionToken;
        /// <summary>
        /// DateTime.MinValue means unset. GetSigningTime fills it once and keeps that value for
        /// every later request, unless SigningTime is assigned.
        /// </summary>
        private DateTime _signingTime;

        public Signing(String accessKey, String secretKey)
        {
            _accessKey = accessKey;
            _secretKey = secretKey;
            _sha256 = SHA256.Create();
        }
        
        public Signing(Credentials credentials)
        {
            SetCredentials(credentials);
            _sha256 = SHA256.Create();
        }

        public String GetAccessKey()
        {
            return _accessKey;
        }

        public String GetSecretKey()
        {
            return _secretKey;
        }

        public String GetSessionToken()
        {
            return _sessionToken;
        }

        /// <summary>
        /// Copies the three values as they are at this moment; a later identity reset does not
        /// change them until this is called again. Each value is null while Credentials has no
        /// credentials yet.
        /// </summary>
        public void SetCredentials(Credentials newCredentials)
        {
            _accessKey = newCredentials.GetAccessKey();
            _secretKey = newCredentials.GetSecretKey();
            _sessionToken = newCredentials.GetToken();
        }

        public String GetHash(String inputString)
        {
            var hashBytes = _sha256.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            // Returns the SHA-256 as lower-case hex, the form SigV4 uses for the payload hash and
            // the canonical request hash.
            return AWSSDKUtils.ToHex(hashBytes, true);
        }

        public String GetHash(byte[] input)
        {
            var hashBytes = _sha256.ComputeHash(input);
            return AWSSDKUtils.ToHex(hashBytes, true);
        }

        static byte[] HmacSHA256(String data, byte[] key)
        {
            using var hashAlgorithm = KeyedHashAlgorithm.Create("HmacSHA256");
            hashAlgorithm.Key = key;
            return hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// SigV4 key derivation: each step applies HMAC to the next scope element, using the
        /// previous result as the key. The chain starts from "AWS4" plus the secret and then takes
        /// the date stamp, the region (such as us-west-2), the service and finally the fixed
        /// "aws4_request".
        /// </summary>
        static byte[] getSignatureKey(String key, String dateStamp, String regionName, String serviceName)
        {
            var kSecret = Encoding.UTF8.GetBytes("AWS4" + key);
            var kDate = HmacSHA256(dateStamp, kSecret);
            var kRegion = HmacSHA256(regionName, kDate);
            var kService = HmacSHA256(serviceName, kRegion);
            var kSigning = HmacSHA256("aws4_request", kService);
            return kSigning;
        }

        public static String GetParametersToCanonicalize(HttpRequestMessage request)
        {
            // Query keys, then the values of a repeated key, are sorted ordinally, one pair each,
            // and both keys and values are URL-encoded, as the canonical query requires.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(request.RequestUri.Query);

            StringBuilder sb = new StringBuilder();
            foreach (string key in nameValueCollection.AllKeys.OrderBy(k => k, StringComparer.Ordinal))
            {
                foreach (string value in nameValueCollection.GetValues(key).OrderBy(v => v, StringComparer.Ordinal))
                {
                    if (sb.Length > 0)
                        sb.Append("&");

                    // For example, the query ?b=2&a=3&a=1 becomes a=1&a=3&b=2.
                    sb.AppendFormat("{0}={1}", AWSSDKUtils.UrlEncode(key, false), AWSSDKUtils.UrlEncode(value, false));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null passes through unchanged. For example, "  text/plain;   charset=utf-8 " becomes
        /// "text/plain; charset=utf-8". Only space characters are folded; tabs are not.
        /// </summary>
        public static String RemoveSpaces(String data)
        {
            if (data == null)
                return data;

            // Trims the value and folds each run of inner spaces into one, as the canonical
            // headers require.
            return String.Join(" ", data.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }

        public String GetSignedHeaders(HttpRequestMessage httpRequest)
        {
            // Runs the canonicalization only for its side effect on _signedHeaders, and only when
            // nothing is cached yet.
            if (string.IsNullOrEmpty(_signedHeaders))
            {
                GetCanonicalHeaders(httpRequest);
            }
            return _signedHeaders;
        }

        public String GetCanonicalHeaders(HttpRequestMessage httpRequest)
        {
            // OrdinalIgnoreCase keeps the names sorted without regard to case, matching the
            // lower-cased output below. Only httpRequest.Headers are read, so headers held on
            // Content, such as Content-Type, are not part of the signature.
            SortedDictionary<string, string> headers = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, IEnumerable<string>> entry in httpRequest.Headers)
            {
                // Exclude - AWS X-Ray attaches trace headers to the http request (https://forums.aws.amazon.com/thread.jspa?threadID=282100#893649) 
                if (entry.Key == "x-amzn-trace-id")
                    continue;

                // A multi-valued header is signed as it is sent: its values joined by the header's
                // separator.
                headers.Add(entry.Key, httpRequest.Headers.NonValidated[entry.Key].ToString());
            }

            // With no headers the result is empty and _signedHeaders keeps its previous value.
            if (headers.Count() == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            var sh = new List<string>();

            foreach (KeyValuePair<string, string> entry in headers)
            {
                sb.Append(entry.Key.ToLowerInvariant());
                sb.Append(":");
                sb.Append(RemoveSpaces(entry.Value));
                sb.Append("\n");

                sh.Add(entry.Key.ToLowerInvariant());
            }
            string signedHeaders = String.Join(";", sh);
            _signedHeaders = signedHeaders;

            // For example, headers Host=h and X-Amz-Date=d give
            // "host:h\nx-amz-date:d\n\nhost;x-amz-date\n". The blank line comes from the last
            // header's newline plus the separator.
            return sb.ToString() + "\n" + signedHeaders + "\n";
        }

        public String GetSignedContent(HttpRequestMessage httpRequest)
        {
            // Blocks while the body is read. A request without a body hashes an empty byte array.
            var payload = httpRequest.Content != null ? httpRequest.Content.ReadAsByteArrayAsync().Result : Encoding.UTF8.GetBytes("");
            var signedContent = GetHash(payload);

            // This header is added after GetCanonicalRequest has built the header block, so it is
            // among the signed headers only when the same request is canonicalized again.
            if (!httpRequest.Headers.Contains("X-Amz-Content-SHA256"))
            {
                httpRequest.Headers.TryAddWithoutValidation("X-Amz-Content-SHA256", signedContent);
            }

            return signedContent;
        }

        public String GetCanonicalRequest(HttpRequestMessage httpRequest)
        {
            StringBuilder sb = new StringBuilder();
            // Each part ends with a newline except the payload hash, which closes the canonical
            // request. The header part supplies its own newlines.
            sb.Append(httpRequest.Method + "\n");
            sb.Append(httpRequest.RequestUri.AbsolutePath + "\n");
            sb.Append(GetParametersToCanonicalize(httpRequest) + "\n");
            sb.Append(GetCanonicalHeaders(httpRequest));
            sb.Append(GetSignedContent(httpRequest));

            return sb.ToString();
        }

        public DateTime SigningTime
        {
            get { return _signingTime; }
            set { _signingTime = value; }
        }

        public DateTime GetSigningTime(HttpRequestMessage httpRequest)
        {
            if (_signingTime == DateTime.MinValue)
            {
                // The AWS SDK helper returns the current UTC time, adjusted by any clock skew it
                // has recorded for this endpoint.
                _signingTime = CorrectClockSkew.GetCorrectedUtcNowForEndpoint(httpRequest.RequestUri.ToString());
            }
            return _signingTime;
        }

        public String GetScopeString(HttpRequestMessage httpRequest, String serviceName, String regionName)
        {
            var signingTime = GetSigningTime(httpRequest);
            // The scope has the form "<yyyyMMdd>/us-west-2/<service>/aws4_request", and the
            // Authorization header's Credential field repeats it.
            string dateStamp = signingTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

            string scopeString = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/aws4_request",
                                              dateStamp, regionName, serviceName);

            return scopeString;
        }

        public String GetStringToSign(HttpRequestMessage httpRequest, String scopeString)
        {
            var signingTime = GetSigningTime(httpRequest);
            var canonicalRequest = GetCanonicalRequest(httpRequest);


            StringBuilder sb = new StringBuilder();
            // Three lines (algorithm, timestamp and scope), followed by the hex hash of the
            // canonical request with no trailing newline.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}\n{1}\n{2}\n",
                   algorithmName,
                   signingTime.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture),
                   scopeString);
            sb.Append(GetHash(canonicalRequest));
            return sb.ToString();
        }

        public String GetSignature(HttpRequestMessage httpRequest, String serviceName, String regionName)
        {
            var signingTime = GetSigningTime(httpRequest);
            string dateStamp = signingTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            String scopeString = GetScopeString(httpRequest, serviceName, regionName);
            String stringToSign = GetStringToSign(httpRequest, scopeString);

            // The key depends only on the day, region and service, so one key serves every request
            // signed on the same date stamp.
            var signatureKey = getSignatureKey(GetSecretKey(), dateStamp, regionName, serviceName);
            var signature = AWSSDKUtils.ToHex(HmacSHA256(stringToSign, signatureKey), true);

            return signature;
        }

        public String GetAuthorizationHeader(HttpRequestMessage httpRequest, string serviceName, string regionName)
        {
            // The signature must be computed first: it runs GetCanonicalHeaders, which sets the
            // _signedHeaders used below.
            string signature = GetSignature(httpRequest, serviceName, regionName);
            string scopeString = GetScopeString(httpRequest, serviceName, regionName);
            string authorization = string.Format("{0} Credential={1}/{2}, SignedHeaders={3}, Signature={4}",
                    algorithmName,
                    GetAccessKey(),
                    scopeString,
                    _signedHeaders,
                    signature);

            return authorization;
        }

        /// <summary>
        /// Adds only the headers that are missing, so headers set by the caller are kept and signed
        /// as given. The host value includes the port only when it is not the scheme's default,
        /// e.g. port 8443 gives "&lt;host&gt;:8443".
        /// </summary>
        public void AddDefaultHeaders(ref HttpRequestMessage httpRequest)
        {
            if (!httpRequest.Headers.Contains("host"))
            {
                var hostHeader = httpRequest.RequestUri.Host;
                if (!httpRequest.RequestUri.IsDefaultPort)
                {
                    hostHeader = hostHeader +":" + httpRequest.RequestUri.Port;
                }
                httpRequest.Headers.Add("host", hostHeader);
            }
            if (!httpRequest.Headers.Contains("X-Amz-Date"))
            {
                var amzFormattedDate = GetSigningTime(httpRequest).ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
                httpRequest.Headers.TryAddWithoutValidation("X-Amz-Date", amzFormattedDate);
            }

            // The token is added before signing so that it is one of the signed headers.
            if(null != _sessionToken && (_sessionToken.Length > 0))
            {
                if (!httpRequest.Headers.Contains("x-amz-security-token"))
                {
                    httpRequest.Headers.Add("x-amz-security-token", _sessionToken);
                }
            }
        }

        /// <summary>
        /// Returns null, after logging why, when the service, region or request is missing.
        /// Otherwise it returns the same request object with its headers changed.
        /// </summary>
        public HttpRequestMessage Sign(HttpRequestMessage httpRequest, String serviceName, String regionName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                Logging.Debug("Missing service for signing!");
                return null;
            }
            if (string.IsNullOrEmpty(regionName))
            {
                Logging.Debug("Missing region for signing!");
                return null;
            }
            if (httpRequest == null)
            {
                Logging.Debug("Missing request for signing!");
                return null;
            }

            // We must remove the authorization header because different requests will have different signing
            httpRequest.Headers.Remove("Authorization");  

            // Passing by ref lets AddDefaultHeaders replace the caller's variable, although it
            // only adds headers to the same object.
            AddDefaultHeaders(ref httpRequest);
            
            var authorization = GetAuthorizationHeader(httpRequest, serviceName, regionName);

            // Can't add session tokens to the Authorization header - must be marked as X-Amz- type header
            httpRequest.Headers.Remove("x-amz-security-token");

            httpRequest.Headers.TryAddWithoutValidation("Authorization", authorization);

            // Added back after the removal, so it goes out as its own header with the same value
            // that was signed.
            if (null != _sessionToken && (_sessionToken.Length > 0))
            {
                httpRequest.Headers.TryAddWithoutValidation("x-amz-security-token", _sessionToken);
            }

            return httpRequest;
        }
    }
}
