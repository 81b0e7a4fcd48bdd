using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// GH Card controller
    /// </summary>
    public interface IGhCardController
    {
        /// <summary>
        /// Gets a value indicating whether at least one GH Card has been inserted
        /// </summary>
        bool CardInserted { get; }

        /// <summary>
        /// Gets or sets the current easy card inserted event arguments
        /// </summary>
        event EventHandler<GhCardInsertedEventArgs> CurrentEasyCardInserted;

        /// <summary>
        /// Gets the current easy card optimize completed event
        /// </summary>
        event EventHandler<GhCardOptimizeCompletedEventArgs> CurrentEasyCardOptimizeCompleted;

        /// <summary>
        /// Gets the current easy card optimization status event
        /// </summary>
        event EventHandler<GhCardOptimizationStatusEventArgs> CurrentEasyCardOptimizeStatusChanged;

        /// <summary>
        /// Gets the current easy card failure event
        /// </summary>
        event EventHandler<GhCardFailureEventArgs> CurrentEasyCardFailure;

        /// <summary>
        /// Gets the current GH device source changed event
        /// </summary>
        event EventHandler<GhDeviceSourceChangedEventArgs> CurrentDeviceSourceChanged;

        /// <summary>
        /// Gets the current GH device source detected event
        /// </summary>
        event EventHandler<GhDeviceSourceDetectedEventArgs> CurrentDeviceSourceDetected;

        /// <summary>
        /// Check if any EasyCard has been inserted
        /// </summary>
        Task<bool> CheckAnyEasyCardHasInserted();

        /// <summary>
        /// Validate the provided card
        /// </summary>
        Task<string> Validate(string cardId);

        /// <summary>
        /// Gets the status of all cards.
        /// </summary>
        Task<Dictionary<string, GhCardStatus>> GetGhCardStatusAll();

        /// <summary>
        /// Retrieves the device configuration from GH service
        /// </summary>
        Task<GatesheadConfigurationResponse> GatesheadConfigurationResponse(int millisecondsTimeout = 0);

        /// <summary>
        /// Checks that we have at least one card for the full GH configuration
        /// </summary>
        bool IsAllCardsInserted();

        /// <summary>
        /// Check if any GH Card has been inserted
        /// </summary>
        Task CheckAnyGhCardHasInsertState();

        /// <summary>
        /// Validates the default instrument methods
        /// </summary>
        Task<DefaultMethodValidationResponse> ValidateDefaultMethod(string[] defaultInstrumentMethods);
    }
}
