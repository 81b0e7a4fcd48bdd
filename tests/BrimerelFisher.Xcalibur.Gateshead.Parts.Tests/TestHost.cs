using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using BrimerelFisher.Xcalibur.StandIn;
using Xunit;

// The tests share the in-process stand-in service.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrimerelFisher.Xcalibur.Gateshead.Tests
{
    /// <summary>
    /// Starts the module in the stand-in host, as the example does.
    /// </summary>
    internal static class TestHost
    {
        /// <summary>
        /// Starts the module with a configuration and cards "1", "2", … inserted or not.
        /// </summary>
        public static async Task<ModuleHost> StartAsync(GhConfigurationType configurationType, bool[] cardsInserted, bool answersConfiguration = true)
        {
            // Every call builds a new host over this module's assembly.
            var host = new ModuleHost(typeof(Module).Assembly);
            host.Service.Configuration = new GatesheadConfigurationResponse { GatesheadConfigurationType = configurationType };
            host.Service.AnswersConfiguration = answersConfiguration;
            // Card ids are the 1-based index as text, so { false, true } gives card "1" out and
            // card "2" in.
            for (var i = 0; i < cardsInserted.Length; i++)
            {
                host.Service.Cards[(i + 1).ToString()] = new GhCardStatus { IsCardInserted = cardsInserted[i] };
            }

            // The service is set up before StartAsync, because startup reads the configuration and
            // the card states.
            await host.StartAsync();
            return host;
        }

        /// <summary>
        /// Gets a part's export.
        /// </summary>
        public static T Get<T>(this ModuleHost host) => host.Container.GetExportedValue<T>();
    }
}
