/*
 * Base class for xunit tests: each test class's constructor blocks until the container's
 * CloudCanvas reports Initialized, polling for up to ten seconds, and then asserts that it did.
 * TestCredentials supplies empty keys and no event sink, so code under test can be given a
 * Credentials object without a Cognito identity.
 */
using Autofac;
using System.Threading;
using Xunit;

namespace CloudCanvas.Test
{
    public abstract class AbstractCloudCanvasTest
    {
        public AbstractCloudCanvasTest()
        {
            WaitForInitialization();
        }

        /// <summary>
        /// We wait for initialization to be checked before running tests because initialization runs asynchronously
        /// </summary>
        private void WaitForInitialization()
        {
            WaitFor(CloudCanvasContainer.Instance.Resolve<ICloudCanvas>().Initialized);
            Assert.True(CloudCanvasContainer.Instance.Resolve<ICloudCanvas>().Initialized());
        }

        protected void WaitFor(System.Func<bool> condition)
        {
            int timeoutMS = 10000;
            int incrementMS = 100;

            // Polls every 100 ms. After 10000 ms it stops waiting without failing, leaving the
            // check to the caller's assert.
            while (!condition.Invoke() && timeoutMS > 0)
            {
                Thread.Sleep(incrementMS);
                timeoutMS -= incrementMS;
            }
        }
    }

    class TestCredentials : Credentials
    {
        public TestCredentials(Mappings mappings) : base(mappings, null)
        {
        }

        public override string GetAccessKey()
        {
            return "";
        }

        public override string GetSecretKey()
        {
            return "";
        }

        public override string GetToken()
        {
            return "";
        }
    }
}
