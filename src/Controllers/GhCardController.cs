using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;

namespace BrimerelFisher.Xcalibur.Gateshead.Controllers
{
    /// <summary>
    /// GH Card controller
    /// </summary>
    [Export(typeof(IGhCardController))]
    [Export(typeof(IApplicationInit))]
    [ApplicationInit(100)]
    internal  class GhCardController : IGhCardController, IApplicationInit
    {
        /// <summary>
        /// Gets the card client
        /// </summary>
        private readonly IGhCardClient _cardClient;

        /// <summary>
        /// Gets the logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// This is card status that monitors all GH cards status
        /// This dictionary will be initialized after service start
        /// </summary>
        private Dictionary<string, GhCardStatus> _cardStatusAll;

        /// <summary>
        /// Assigned only in InitNonCritical. CardInserted, IsAllCardsInserted and the card event
        /// handlers read it, so they expect that call to have run first.
        /// </summary>
        private ISystemModel _systemModel;

        /// <summary>
        /// Gets a value indicating whether at least one GH Card has been inserted
        /// </summary>
        public bool CardInserted
        {
            get => _systemModel.IsGatesheadCardInserted;
            // The model given to InitNonCritical must also implement ISystemModelGhEdit, or this
            // cast throws InvalidCastException.
            private set => ((ISystemModelGhEdit)_systemModel).IsGatesheadCardInserted = value;
        }

        /// <summary>
        /// Gets or sets the current easy card inserted event arguments
        /// </summary>
        public event EventHandler<GhCardInsertedEventArgs> CurrentEasyCardInserted;

        /// <summary>
        /// Gets the current easy card optimize completed event
        /// </summary>
        public event EventHandler<GhCardOptimizeCompletedEventArgs> CurrentEasyCardOptimizeCompleted;

        /// <summary>
        /// Gets the current easy card optimization status event
        /// </summary>
        public event EventHandler<GhCardOptimizationStatusEventArgs> CurrentEasyCardOptimizeStatusChanged;

        /// <summary>
        /// Gets the current easy card failure event
        /// </summary>
        public event EventHandler<GhCardFailureEventArgs> CurrentEasyCardFailure;

        /// <summary>
        /// Gets the current GH device source changed event
        /// </summary>
        public event EventHandler<GhDeviceSourceChangedEventArgs> CurrentDeviceSourceChanged;

        /// <summary>
        /// Gets the current GH device source detected event
        /// </summary>
        public event EventHandler<GhDeviceSourceDetectedEventArgs> CurrentDeviceSourceDetected;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GhCardController" /> class.
        /// </summary>
        /// <param name="serviceClientFactory">
        /// The service client manager
        /// </param>
        /// <param name="logger">
        /// logger for ghcard controller
        /// </param>
        /// <Remarks>
        /// This is a critical component as it manages the communication with the
        /// remote procedure call and initializes the IGhCardClient
        /// </Remarks>
        [ImportingConstructor]
        public GhCardController(IServiceClientFactory serviceClientFactory, ILogger logger)
        {
            _logger = logger;
            _cardClient = serviceClientFactory.GetGhCardClient();

            // With no client, this controller never raises any of its Current events.
            if(_cardClient != null)
            {
                _cardClient.GhCardInsertedEventRaised += GhCardInsertedEventRaised;
                _cardClient.GhCardOptimizeCompletedEventRaised += GhCardOptimizeCompletedEventRaised;
                _cardClient.GhCardOptimizationStatusEventRaised += CardOptimizationStatusEventRaised;
                _cardClient.GhCardFailureEventRaised += CardFailureEventRaised;
                _cardClient.GhDeviceSourceChangedEventRaised += GhDeviceSourceChangedEventRaised;
                _cardClient.GhDeviceSourceDetectedEventRaised += GhDeviceSourceDetectedEventRaised;
            }
           
            // Starts empty so the Count checks hold before the first fetch.
            // CheckAnyGhCardHasInsertState later replaces the whole instance.
            _cardStatusAll = new Dictionary<string, GhCardStatus>();
        }

        /// <summary>
        /// Checks the status event raised
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GhCardOptimizationStatusEventArgs"/> instance containing the event data.
        /// </param>
        private void CardOptimizationStatusEventRaised(object sender, GhCardOptimizationStatusEventArgs e)
        {
            CurrentEasyCardOptimizeStatusChanged?.Invoke(this, e);
        }
        
        /// <summary>
        /// Checks the failure event raised
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GhCardFailureEventArgs"/> instance containing the event data.
        /// </param>
        private void CardFailureEventRaised(object sender, GhCardFailureEventArgs e)
        {
            CurrentEasyCardFailure?.Invoke(this, e);
        }

        /// <summary>
        /// Check if any EasyCard has been inserted
        /// </summary>
        /// <returns>True if any card has insert, otherwise return false</returns>
        public Task<bool> CheckAnyEasyCardHasInserted()
        {
            return _cardClient.IsAnyGhCardInserted();
        }

        /// <summary>
        /// Validate the provided card
        /// </summary>
        /// <param name="cardId">
        /// card serial number
        /// </param>
        /// <returns>
        /// Always returns string.Empty
        /// </returns>
        public Task<string> Validate(string cardId)
        {
            // Accepts any id, null included, and returns an already completed task, so awaiting it
            // never waits.
            var completionSource = new TaskCompletionSource<string>();
            completionSource.SetResult(string.Empty);
            return completionSource.Task;
        }

        /// <summary>
        /// Gets the status of all cards.
        /// </summary>
        /// <returns>
        /// The card status by card id.
        /// </returns>
        public Task<Dictionary<string, GhCardStatus>> GetGhCardStatusAll()
        {
            return _cardClient.GetGhCardStatusAll();
        }
        
        /// <summary>
        /// Retrieves the device configuration from GH service
        /// </summary>
        public Task<GatesheadConfigurationResponse> GatesheadConfigurationResponse(int millisecondsTimeout = 0)
        {
            return _cardClient.GatesheadConfigurationResponse(millisecondsTimeout: millisecondsTimeout);
        }

        /// <summary>
        /// Checks that we have at least one card for the full GH configuration
        /// </summary>
        /// <returns>True if conditions met</returns>
        public bool IsAllCardsInserted()
        {
            // Only a full configuration or the LC options subset can count as all inserted. Any
            // other configuration returns false whatever the cards report.
            if (_systemModel.GatesheadConfiguration.IsFullGatesheadConfiguration || _systemModel.GatesheadConfiguration.GatesheadConfigurationType == GhConfigurationType.LIQUID_CHROMATOGRAPHY_OPTIONS_SUBSET)
            {
                // Guards against All on an empty map, which would return true. With no known cards
                // the answer is false.
                if (_cardStatusAll.Count > 0)
                {
                    return _cardStatusAll.All(item => item.Value.IsCardInserted.Equals(true));
                }
            }

            return false;
        }

        /// <summary>
        /// Set IsCardInserted value for the GhCardInserted Event
        /// </summary>
        private void GhCardInsertedSetter(bool isFullGatesheadConfiguration)
        {
            if (isFullGatesheadConfiguration)
            {
                // One inserted card is enough here, whereas IsAllCardsInserted needs every card.
                CardInserted =_cardStatusAll.Any(item => item.Value.IsCardInserted.Equals(true));
            }
            else
            {
                CardInserted =false;
            }
        }

        /// <summary>
        /// Check if any GH Card has been inserted
        /// </summary>
        /// <returns>Task</returns>
        public async Task CheckAnyGhCardHasInsertState()
        {
            try
            {
                // Replaces the map rather than merging it, so cards missing from the new answer
                // are dropped.
                _cardStatusAll = await GetGhCardStatusAll().ConfigureAwait(false);
                GhCardInsertedSetter(IsGhScenario());
            }
            catch (Exception exc)
            {
                // Rethrown so InitNonCritical still sees the failure; a TaskCanceledException thus
                // reaches its timeout branch.
                _logger.LogError("Get card Status Api Connection Error", exc.Message);
                throw;
            }

        }

        /// <summary>
        /// Handles the easy card inserted event raised
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GhCardInsertedEventArgs"/> instance containing the event data.
        /// </param>
        private void GhCardInsertedEventRaised(object sender, GhCardInsertedEventArgs e)
        {
            // Once the map has been filled, an unknown CardId throws KeyNotFoundException from the
            // indexer. While the map is still empty, the change is not recorded, but CardInserted
            // is still recomputed from the map as it stands.
            if (_cardStatusAll.Count > 0)
            {
                _cardStatusAll[e.CardId].IsCardInserted = e.Status.IsCardInserted;
            }

            // Both branches recompute CardInserted. Only an insertion is passed on to
            // CurrentEasyCardInserted; a removal is not.
            if (!e.Status.IsCardInserted)
            {
                GhCardInsertedSetter(IsGhScenario());
            }
            else
            {
                GhCardInsertedSetter(IsGhScenario());
                CurrentEasyCardInserted?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Same condition as IsAllCardsInserted. Under any other configuration, insertion events
        /// never set CardInserted to true.
        /// </summary>
        private bool IsGhScenario()
        {
            if (!(_systemModel.GatesheadConfiguration.IsFullGatesheadConfiguration || _systemModel.GatesheadConfiguration.GatesheadConfigurationType == GhConfigurationType.LIQUID_CHROMATOGRAPHY_OPTIONS_SUBSET))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the easy card optimize completed event raised
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GhCardOptimizeCompletedEventArgs"/> instance containing the event data.
        /// </param>
        private void GhCardOptimizeCompletedEventRaised(object sender, GhCardOptimizeCompletedEventArgs e)
        {
            // Completion of optimization marks a card as inserted without consulting the
            // configuration or the status map.
            CardInserted = true;
            CurrentEasyCardOptimizeCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Handle GH Device Source Changed Event callback
        /// </summary>
        private void GhDeviceSourceChangedEventRaised(object sender, GhDeviceSourceChangedEventArgs e)
        {
            CurrentDeviceSourceChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Handle GH Device Source Detected Event callback
        /// </summary>
        private void GhDeviceSourceDetectedEventRaised(object sender, GhDeviceSourceDetectedEventArgs e)
        {
            CurrentDeviceSourceDetected?.Invoke(this, e);
        }
        /// <summary>
        /// Initializes all critical monitored items in card controller during client start up
        /// </summary>
        public void InitCritical(ISystemModel model)
        {
            // nothing to do
        }
        /// <summary>
        /// Initialize all non-critical monitored items in card controller during client start up
        /// </summary>
        public async Task InitNonCritical(ISystemModel model)
        {
            var ghClientTimeoutSetting = ConfigurationManager.AppSettings["GhClientTimeout"];
            // Default of 10000 ms, used when the setting is missing, blank or not an integer.
            var ghClientTimeout = 10000;
            if (!string.IsNullOrWhiteSpace(ghClientTimeoutSetting))
            {
              if(!int.TryParse(ghClientTimeoutSetting, out ghClientTimeout))
              {
                 // Needed because int.TryParse sets its out value to 0 on failure, so "10s" would
                 // otherwise give a timeout of 0.
                 ghClientTimeout = 10000;
              }            
            }  

            // Assigned before the awaits because the status check below reads the model through
            // IsGhScenario and CardInserted.
            _systemModel = model;
            var modelEdit = (ISystemModelGhEdit)model;
            try
            {
                modelEdit.GatesheadConfiguration = await GatesheadConfigurationResponse(millisecondsTimeout: ghClientTimeout).ConfigureAwait(false);
                await CheckAnyGhCardHasInsertState();
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // A cancellation from either call is treated as a timeout. It leaves a default
                // configuration in place and is not rethrown, so start-up continues.
                modelEdit.GatesheadConfiguration = new GatesheadConfigurationResponse();
                Console.WriteLine("Tasks cancelled: timed out.");
            }
            catch (Exception ex)
            {
                // Any other failure is logged twice, as a message and as an exception, then
                // rethrown to the caller.
                _logger.LogError($"Error thrown during initializating non critical task in GhCardController: {ex.Message}");
                _logger.LogError(ex);
                throw;
            }
        }
        public Task<DefaultMethodValidationResponse> ValidateDefaultMethod(string[] defaultInstrumentMethods)
        {
            return _cardClient.ValidateDefaultMethod(defaultInstrumentMethods);
        }
    }
}
