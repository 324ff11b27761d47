using System;
using System.Threading.Tasks;

namespace CloudCanvas.CloudGem
{
    /// <summary>
    /// Runs work off the caller's thread, trying again after a short wait while it throws, up to
    /// maxTries tries in all; the last exception is thrown. A returned value, null included, ends it.
    /// </summary>
    public static class Retry
    {
        private const int DelayMS = 100;

        public static Task<T> RunAsync<T>(Func<T> work, int maxTries)
        {
            return Task.Run(async () =>
            {
                for (int tries = 1; ; tries++)
                {
                    try
                    {
                        return work();
                    }
                    catch (Exception) when (tries < maxTries)
                    {
                        await Task.Delay(DelayMS);
                    }
                }
            });
        }

        public static Task RunAsync(Action work, int maxTries)
        {
            return RunAsync<object>(() => { work(); return null; }, maxTries);
        }
    }
}
