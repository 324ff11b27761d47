/*
 * Builds one Autofac container from CloudCanvasModule the first time the class is used, and
 * exposes it as Instance.
 */
using Autofac;

namespace CloudCanvas
{
    public static class CloudCanvasContainer
    {
        public static IContainer Instance;

        static CloudCanvasContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<CloudCanvasModule>();
            Instance = builder.Build();
        }
    }
}
