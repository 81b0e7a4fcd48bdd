// Stand-in for the Xcalibur host: loads a module's MEF parts beside the stand-in services, and
// runs the start-up as Xcalibur does.
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.Framework.Module;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.StandIn
{
    /// <summary>
    /// Loads a module and starts it.
    /// </summary>
    public class ModuleHost : IDisposable
    {
        private const string SequenceControllerContract = "BrimerelFisher.Xcalibur.Gateshead.Contracts.IGhSequenceController";

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleHost"/> class, with a new service at the settings' XcalServiceUri.
        /// </summary>
        public ModuleHost(Assembly moduleAssembly)
        {
            Service = XcaliburService.StartNew(ConfigurationManager.AppSettings["XcalServiceUri"]);
            Container = new CompositionContainer(new AggregateCatalog(LoadableParts(moduleAssembly), LoadableParts(typeof(ModuleHost).Assembly)));
        }

        /// <summary>Gets the service.</summary>
        public XcaliburService Service { get; }

        /// <summary>Gets the container that holds the module's parts and the services.</summary>
        public CompositionContainer Container { get; }

        /// <summary>
        /// Starts the module: initializes its IApplicationInit parts, creates the sequence editor's
        /// controller, then tells them that the application has initialized.
        /// </summary>
        public async Task StartAsync()
        {
            Container.GetExportedValue<IModule>();
            var applicationController = (ApplicationController)Container.GetExportedValue<IApplicationControllerBase>();
            var inits = Container.GetExportedValues<IApplicationInit>().ToList();
            inits.ForEach(init => init.InitCritical(applicationController.SystemModel));
            foreach (var init in inits)
            {
                await init.InitNonCritical(applicationController.SystemModel);
            }

            Container.GetExportedValue<object>(SequenceControllerContract);
            applicationController.RaiseApplicationInitialized();
        }

        /// <inheritdoc />
        public void Dispose() => Container.Dispose();

        private static ComposablePartCatalog LoadableParts(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }

            return new TypeCatalog(types.Where(IsLoadable));
        }

        private static bool IsLoadable(Type type)
        {
            try
            {
                // Reading a part's exports and imports loads the types in its members' signatures.
                foreach (var part in new TypeCatalog(type).Parts)
                {
                    part.ExportDefinitions.ToList();
                    part.ImportDefinitions.ToList();
                }

                return true;
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                return false;
            }
        }
    }
}
