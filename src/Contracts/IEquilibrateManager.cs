using System;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.Gateshead.Constants;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// Runs the LC equilibration of a GH card
    /// </summary>
    public interface IEquilibrateManager
    {
        /// <summary>
        /// Raised when an equilibration request completed
        /// </summary>
        event EventHandler<GhEquilibrateRequestCompletedEventArgs> EquilibrateCompleted;

        /// <summary>
        /// Raised when every device is ready for the equilibration to start
        /// </summary>
        event EventHandler EquilibrateStart;

        /// <summary>
        /// Raised when the acquisition's state changed
        /// </summary>
        event EventHandler AcquisitionStatusChanged;

        /// <summary>
        /// Connects the service's clients, the given ones or those at the XcalServiceUri setting
        /// </summary>
        void InitClient(IGhCardClient ghCardClient = null, ISequenceDataClient sequenceDataClient = null, ISystemMonitorClient systemMonitorClient = null);

        /// <summary>
        /// Stops the equilibration
        /// </summary>
        Task<bool> Cancel();

        /// <summary>
        /// Starts the equilibration
        /// </summary>
        Task<bool> Equilibrate();

        /// <summary>
        /// Validates the equilibration method
        /// </summary>
        Task<GhMethodValidationResponse> ValidateMethod();

        /// <summary>
        /// Raises EquilibrateStart once every device is ready, turning the devices on first when one is not
        /// </summary>
        Task<bool> AutoStartMs();

        /// <summary>
        /// Gets or sets a value indicating whether an acquisition is running
        /// </summary>
        bool IsAcquisitionRunning { get; set; }

        /// <summary>
        /// Gets a value indicating whether the acquisition is paused
        /// </summary>
        Task<bool> IsAcquisitionPaused();

        /// <summary>
        /// Pauses the acquisition
        /// </summary>
        Task<bool> PauseAcquisition();

        /// <summary>
        /// Gets or sets a value indicating whether an equilibration is running
        /// </summary>
        bool IsEquilibrating { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user asked to wait for the equilibration
        /// </summary>
        bool WaitingRequested { get; set; }

        /// <summary>
        /// Gets or sets the equilibration method's file name
        /// </summary>
        string MethodFileName { get; set; }

        /// <summary>
        /// Gets or sets the card's id
        /// </summary>
        string CardId { get; set; }

        /// <summary>
        /// Gets or sets the acquisition step to take after the equilibration
        /// </summary>
        AcquisitionStepEnum AcquisitionAction { get; set; }
    }
}
