// Stand-in for AutofacSerilogIntegration: registers Serilog's ILogger in Autofac, so a component that takes an
// ILogger gets Log.Logger with its own type as the SourceContext.
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving.Pipeline;
using Serilog;

namespace AutofacSerilogIntegration
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Unlike the library's RegisterLogger, this takes no logger argument and no option to
        /// autowire properties, so Log.Logger is always used and ILogger properties are never
        /// filled.
        /// </summary>
        public static void RegisterLogger(this ContainerBuilder builder)
        {
            builder.RegisterModule(new LoggerModule());
        }

        private class LoggerModule : Module
        {
            protected override void Load(ContainerBuilder builder)
            {
                builder.Register(c => Log.Logger).As<ILogger>().ExternallyOwned();
            }

            protected override void AttachToComponentRegistration(IComponentRegistryBuilder componentRegistry, IComponentRegistration registration)
            {
                var type = registration.Activator.LimitType;
                if (type == typeof(ILogger) || type.IsAssignableFrom(typeof(ILogger))) return;
                registration.PipelineBuilding += (sender, pipeline) =>
                    pipeline.Use(PipelinePhase.ParameterSelection, (context, next) =>
                    {
                        var logger = new ResolvedParameter((p, c) => p.ParameterType == typeof(ILogger), (p, c) => Log.Logger.ForContext(type));
                        context.ChangeParameters(context.Parameters.Concat(new Parameter[] { logger }));
                        next(context);
                    });
            }
        }
    }
}
