/*
 * Checks Signing against fixed signature version 4 cases. The same request, example keys and fixed
 * SigningTime make every Authorization header reproducible, so a whole header or its tail can be
 * compared with a known value. Other tests cover the canonical query order, a multi-valued header
 * against the same values comma-joined, null results for missing inputs, and whether the session
 * token header is added.
 */
using Autofac;
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace CloudCanvas.Test
{
    /// <summary>
    /// Cases of the published Signature Version 4 test suite, and the session token.
    /// </summary>
    public class SigningTest : AbstractCloudCanvasTest
    {
        private static HttpRequestMessage ExampleRequest()
        {
            return new HttpRequestMessage(HttpMethod.Get, "https://example.amazonaws.com/");
        }

        private static Signing ExampleSigning()
        {
            // A fixed SigningTime makes the date in the credential scope and in x-amz-date the
            // same on every run.
            return new Signing("AKIDEXAMPLE", "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY")
            {
                SigningTime = new DateTime(2015, 8, 30, 12, 36, 0, DateTimeKind.Utc)
            };
        }

        private static string Authorization(HttpRequestMessage request)
        {
            // Single also fails the test if signing left more than one Authorization header.
            return request.Headers.GetValues("Authorization").Single();
        }

        [Fact]
        public void GetVanillaGivesThePublishedAuthorization()
        {
            var signed = ExampleSigning().Sign(ExampleRequest(), "service", "us-east-1");
            // Only host and x-amz-date are signed here, so Sign must add x-amz-date itself.
            Assert.Equal("AWS4-HMAC-SHA256 Credential=AKIDEXAMPLE/20150830/us-east-1/service/aws4_request, SignedHeaders=host;x-amz-date, Signature=5fa00fa31553b73ebf1942676e86291e8372ff2a2260956d9b8aae1d763fbf31", Authorization(signed));
        }

        [Fact]
        public void HeaderValueSpacesAreTrimmedAndFolded()
        {
            var request = ExampleRequest();
            request.Headers.TryAddWithoutValidation("My-Header1", "value1");
            // A quoted value with runs of inner spaces; the expected signature holds only if they
            // are folded to single spaces.
            request.Headers.TryAddWithoutValidation("My-Header2", "\"a   b   c\"");
            var signed = ExampleSigning().Sign(request, "service", "us-east-1");
            // Header names are signed in lower case and sorted.
            Assert.EndsWith("SignedHeaders=host;my-header1;my-header2;x-amz-date, Signature=acc3ed3afb60bb290fc8d2dd0098b9911fcaa05412b367055dee359757a9c736", Authorization(signed));
        }

        [Fact]
        public void RepeatedQueryParameterIsSignedAsSortedPairs()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "https://example.amazonaws.com/?b=2&a=1&a=0");
            // Pairs are sorted by name and then by value: "b=2&a=1&a=0" becomes "a=0&a=1&b=2".
            Assert.Equal("a=0&a=1&b=2", Signing.GetParametersToCanonicalize(request));
        }

        [Fact]
        public void MultiValuedHeaderIsSignedAsItIsSent()
        {
            var multiValued = ExampleRequest();
            multiValued.Headers.Add("My-Header1", new[] { "a", "b" });
            var singleValued = ExampleRequest();
            singleValued.Headers.TryAddWithoutValidation("My-Header1", "a, b");
            // Equal headers show that the values a and b are canonicalized as the single value "a,
            // b".
            Assert.Equal(Authorization(ExampleSigning().Sign(singleValued, "service", "us-east-1")),
                Authorization(ExampleSigning().Sign(multiValued, "service", "us-east-1")));
        }

        [Fact]
        public void MissingServiceRegionOrRequestGivesNull()
        {
            // An empty service, a null region and a null request each give null rather than an
            // exception.
            Assert.Null(ExampleSigning().Sign(ExampleRequest(), "", "us-east-1"));
            Assert.Null(ExampleSigning().Sign(ExampleRequest(), "service", null));
            Assert.Null(ExampleSigning().Sign(null, "service", "us-east-1"));
        }

        [Fact]
        public void SessionTokenIsSentOnlyWhenTheCredentialsHaveOne()
        {
            var cloudCanvas = CloudCanvasContainer.Instance.Resolve<ICloudCanvas>();
            var signed = cloudCanvas.CreateSigning().Sign(ExampleRequest(), "execute-api", "us-east-1");
            // Credentials with a session token add it as the x-amz-security-token header.
            Assert.Equal(cloudCanvas.GetCredentials().GetToken(), signed.Headers.GetValues("x-amz-security-token").Single());

            var unsigned = new Signing(new TestCredentials(cloudCanvas.GetMappings())).Sign(ExampleRequest(), "execute-api", "us-east-1");
            // For the credentials built here by TestCredentials the test expects no token header
            // at all.
            Assert.False(unsigned.Headers.Contains("x-amz-security-token"));
        }
    }
}
