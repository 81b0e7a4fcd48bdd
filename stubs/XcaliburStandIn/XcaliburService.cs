// Stand-in for the Xcalibur host: the Xcalibur service, in memory, one for each service URI.
// It holds the GH cards and the Gateshead configuration that it was given, and raises the
// service's events when it is told what happened.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Events;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.StandIn;

namespace BrimerelFisher.Xcalibur.StandIn
{
    /// <summary>
    /// The Xcalibur service, in memory.
    /// </summary>
    public class XcaliburService : IGhCardClient, ISequenceDataClient, ISystemMonitorClient
    {
        private const int MethodFileNotFound = 2;
        private static readonly Dictionary<string, XcaliburService> _services = new Dictionary<string, XcaliburService>();

        /// <inheritdoc />
        public event EventHandler<GhCardInsertedEventArgs> GhCardInsertedEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhCardOptimizeCompletedEventArgs> GhCardOptimizeCompletedEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhCardOptimizationStatusEventArgs> GhCardOptimizationStatusEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhCardFailureEventArgs> GhCardFailureEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhDeviceSourceChangedEventArgs> GhDeviceSourceChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhDeviceSourceDetectedEventArgs> GhDeviceSourceDetectedEventRaised;

        /// <inheritdoc />
        public event EventHandler<GhEquilibrateRequestCompletedEventArgs> GhEquilibrateRequestCompletedEventRaised;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStateChangedEventArgs> AcquisitionStateChangedEventRaised;

        /// <inheritdoc />
        public event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChangedEventRaised;

        /// <summary>Gets or sets the Gateshead configuration.</summary>
        public GatesheadConfigurationResponse Configuration { get; set; } = new GatesheadConfigurationResponse();

        /// <summary>Gets or sets a value indicating whether the service answers the configuration request.</summary>
        public bool AnswersConfiguration { get; set; } = true;

        /// <summary>Gets the GH cards' status by card id.</summary>
        public Dictionary<string, GhCardStatus> Cards { get; } = new Dictionary<string, GhCardStatus>();

        /// <summary>Gets the service at a URI.</summary>
        public static XcaliburService At(string uri)
        {
            lock (_services)
            {
                if (!_services.TryGetValue(uri, out var service))
                {
                    service = _services[uri] = new XcaliburService();
                }

                return service;
            }
        }

        /// <summary>Starts a new service at a URI, in place of the one there.</summary>
        public static XcaliburService StartNew(string uri)
        {
            lock (_services)
            {
                return _services[uri] = new XcaliburService();
            }
        }

        /// <inheritdoc />
        public Task<bool> IsAnyGhCardInserted() => Task.FromResult(Cards.Values.Any(card => card.IsCardInserted));

        /// <inheritdoc />
        public Task<Dictionary<string, GhCardStatus>> GetGhCardStatusAll()
        {
            return Task.FromResult(Cards.ToDictionary(card => card.Key, card => new GhCardStatus { IsCardInserted = card.Value.IsCardInserted }));
        }

        /// <inheritdoc />
        public async Task<GatesheadConfigurationResponse> GatesheadConfigurationResponse(int millisecondsTimeout = 0)
        {
            if (!AnswersConfiguration)
            {
                await Task.Delay(Timeout.Infinite, new CancellationTokenSource(millisecondsTimeout).Token);
            }

            return Configuration;
        }

        /// <inheritdoc />
        public Task<DefaultMethodValidationResponse> ValidateDefaultMethod(string[] defaultInstrumentMethods)
        {
            return Task.FromResult(Validate<DefaultMethodValidationResponse>(defaultInstrumentMethods));
        }

        /// <inheritdoc />
        public Task<GhMethodValidationResponse> ValidateEquilibrateMethod(string cardId, string methodFileName)
        {
            var response = Validate<MethodValidationResponse>(new[] { methodFileName });
            return Task.FromResult(new GhMethodValidationResponse { LcMethodValidationResponse = response, MsMethodValidationResponse = response });
        }

        /// <inheritdoc />
        public Task<bool> StartEquilibration(string cardId, string methodFileName)
        {
            RequireCard(cardId);
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> StopEquilibration(string cardId)
        {
            RequireCard(cardId);
            CompleteEquilibration(EquilibrateRequestType.GoToStopComposition);
            return Task.FromResult(true);
        }

        /// <summary>Tells the service that a card was inserted or removed.</summary>
        public void SetCardInserted(string cardId, bool inserted)
        {
            Cards[cardId] = new GhCardStatus { IsCardInserted = inserted };
            GhCardInsertedEventRaised?.Invoke(this, new GhCardInsertedEventArgs { CardId = cardId, Status = new GhCardStatus { IsCardInserted = inserted } });
        }

        /// <summary>Tells the service that a card's optimization went on, then completed.</summary>
        public void OptimizeCard(string cardId)
        {
            GhCardOptimizationStatusEventRaised?.Invoke(this, new GhCardOptimizationStatusEventArgs { CardId = cardId });
            GhCardOptimizeCompletedEventRaised?.Invoke(this, new GhCardOptimizeCompletedEventArgs { CardId = cardId });
        }

        /// <summary>Tells the service that a card failed.</summary>
        public void FailCard(string cardId)
        {
            GhCardFailureEventRaised?.Invoke(this, new GhCardFailureEventArgs { CardId = cardId });
        }

        /// <summary>Tells the service that a device source changed.</summary>
        public void ChangeDeviceSource() => GhDeviceSourceChangedEventRaised?.Invoke(this, new GhDeviceSourceChangedEventArgs());

        /// <summary>Tells the service that a device source was detected.</summary>
        public void DetectDeviceSource() => GhDeviceSourceDetectedEventRaised?.Invoke(this, new GhDeviceSourceDetectedEventArgs());

        /// <summary>Tells the service that an equilibration request completed.</summary>
        public void CompleteEquilibration(EquilibrateRequestType requestType)
        {
            GhEquilibrateRequestCompletedEventRaised?.Invoke(this, new GhEquilibrateRequestCompletedEventArgs { Completed = true, RequestType = requestType });
        }

        /// <summary>Tells the service that the acquisition started or ended.</summary>
        public void ChangeAcquisitionState(bool isBusy)
        {
            AcquisitionStateChangedEventRaised?.Invoke(this, new AcquisitionStateChangedEventArgs { Status = new AcquisitionStatus { IsBusy = isBusy } });
        }

        /// <summary>Tells the service that a device's status changed.</summary>
        public void ChangeDeviceStatus() => DeviceStatusChangedEventRaised?.Invoke(this, new DeviceStatusChangedEventArgs());

        private void RequireCard(string cardId)
        {
            if (cardId == null || !Cards.ContainsKey(cardId))
            {
                throw new FaultException($"GH card '{cardId}' is not known to the service");
            }
        }

        private static T Validate<T>(IEnumerable<string> methods) where T : MethodValidationResponse, new()
        {
            var missing = methods.Where(method => !File.Exists(Path.ChangeExtension(method, ".meth"))).ToArray();
            return missing.Length == 0
                ? new T { IsValid = true }
                : new T { ErrorId = MethodFileNotFound, Error = "Method file not found: " + string.Join(", ", missing) };
        }
    }

    /// <summary>
    /// Hands out the clients of the service that the settings' XcalServiceUri names.
    /// </summary>
    [Export(typeof(IServiceClientFactory))]
    public class ServiceClientFactory : IServiceClientFactory
    {
        /// <inheritdoc />
        public IGhCardClient GetGhCardClient() => new Utilities.ServiceClientHelper(ConfigurationManager.AppSettings["XcalServiceUri"]).GetGhCardClient();
    }
}

namespace BrimerelFisher.Xcalibur.Utilities
{
    /// <summary>
    /// Hands out the clients of the Xcalibur service at a URI.
    /// </summary>
    public class ServiceClientHelper
    {
        private readonly string _uri;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClientHelper"/> class.
        /// </summary>
        public ServiceClientHelper(string uri)
        {
            _uri = uri;
        }

        /// <summary>Gets the GH card client.</summary>
        public IGhCardClient GetGhCardClient() => XcaliburService.At(_uri);

        /// <summary>Gets the sequence data client.</summary>
        public ISequenceDataClient GetSequenceDataClient() => XcaliburService.At(_uri);

        /// <summary>Gets the system monitor client.</summary>
        public ISystemMonitorClient GetSystemMonitorClient() => XcaliburService.At(_uri);
    }
}
