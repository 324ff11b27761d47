/*
 * Registers CloudCanvas under both interfaces as one shared instance, so resolving either
 * interface returns the same object.
 */
using Autofac;

namespace CloudCanvas
{
    public class CloudCanvasModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CloudCanvas>()
                .As<ICloudCanvas>()
                .As<Plugin.CloudCanvas.ICloudCanvas>()
                .SingleInstance();
        }
    }

}
