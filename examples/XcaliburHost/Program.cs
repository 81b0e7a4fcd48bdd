/*
 * Starts the module from this assembly in a ModuleHost and prints what it stored. The host
 * service's Gateshead configuration and two card states are set before StartAsync. After start,
 * the application controller's system model and the card controller's statuses are read from the
 * host's container and written to the console.
 */
using System;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using BrimerelFisher.Xcalibur.Gateshead;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.StandIn;
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.Gateshead.Example
{
    /// <summary>
    /// Loads the module in the stand-in Xcalibur host, with a full Gateshead configuration and two cards,
    /// and prints what the module stored.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            // The using block disposes the host when Main leaves it, even after an exception.
            using (var host = new ModuleHost(typeof(Module).Assembly))
            {
                host.Service.Configuration = new GatesheadConfigurationResponse { GatesheadConfigurationType = GhConfigurationType.Full, CanLcSupportTandemMode = true };
                host.Service.Cards["1"] = new GhCardStatus { IsCardInserted = true };
                host.Service.Cards["2"] = new GhCardStatus { IsCardInserted = false };
                await host.StartAsync();

                var systemModel = host.Container.GetExportedValue<IApplicationControllerBase>().SystemModel;
                // JsonConvert writes every public property of the configuration, or "null" if none
                // was stored.
                Console.WriteLine($"Gateshead configuration: {JsonConvert.SerializeObject(systemModel.GatesheadConfiguration)}");
                Console.WriteLine($"IsGatesheadCardInserted: {systemModel.IsGatesheadCardInserted}");
                // The awaited result is enumerated as key and value pairs of card identifier and
                // status.
                foreach (var card in await host.Container.GetExportedValue<IGhCardController>().GetGhCardStatusAll())
                {
                    Console.WriteLine($"Card {card.Key}: inserted {card.Value.IsCardInserted}");
                }
            }
        }
    }
}
