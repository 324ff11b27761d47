// Stand-in for CognitoAWSCredentials of the AWSSDK.CognitoIdentity package, which is not served
// here; the anonymous sign-in service behind it is not rebuilt. Each instance hands out one new
// identity id in the pool's region and fresh random temporary keys with a session token.
using Amazon.Runtime;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        private readonly string _identityId;
        private readonly ImmutableCredentials _credentials;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            _identityId = region.SystemName + ":" + Guid.NewGuid();
            _credentials = new ImmutableCredentials(
                "ASIA" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)),
                Convert.ToBase64String(RandomNumberGenerator.GetBytes(30)),
                Convert.ToBase64String(RandomNumberGenerator.GetBytes(96)));
        }

        public string GetIdentityId()
        {
            return _identityId;
        }

        public override ImmutableCredentials GetCredentials()
        {
            return _credentials;
        }

        public override Task<ImmutableCredentials> GetCredentialsAsync()
        {
            return Task.FromResult(_credentials);
        }
    }
}
