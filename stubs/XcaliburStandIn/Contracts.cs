// Stand-in for the Xcalibur host: its service contracts that the module uses.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Events;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.Xcalibur.Service.Contract.Application;

namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// Runs the acquisition and its devices.
    /// </summary>
    public interface IAcquisitionManager
    {
        /// <summary>Gets the status of the named device, or of every device for an empty name.</summary>
        Task<IEnumerable<DeviceDetailStatus>> GetDeviceStatusInfo(string deviceName);

        /// <summary>Sets a device's operating mode.</summary>
        void SetDeviceOperatingMode(string deviceName, DeviceOperatingModeEnum mode);

        /// <summary>Gets a value indicating whether the acquisition is paused.</summary>
        Task<bool> IsPaused();

        /// <summary>Pauses the acquisition.</summary>
        Task<bool> Pause();

        /// <summary>Resumes the acquisition.</summary>
        Task<bool> Resume();

        /// <summary>Starts the acquisition.</summary>
        Task<bool> Start();

        /// <summary>Gets the sequences queued for acquisition.</summary>
        Task<string[]> GetSequenceQueue(string queueName);
    }

    /// <summary>
    /// Keeps the audit trail.
    /// </summary>
    public interface IAuditTrailManager
    {
        /// <summary>Logs an event record.</summary>
        void LogEventRecord(string eventName, string comment, string details);

        /// <summary>Commits the records logged.</summary>
        void CommitEvent();

        /// <summary>Logs an event record and commits it.</summary>
        void LogEventRecordAndCommit(string eventName, string comment, string details);
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.Application
{
    /// <summary>
    /// The system's state that the application shares.
    /// </summary>
    public interface ISystemModel
    {
        /// <summary>Raised when the model changes.</summary>
        event EventHandler ModelChanged;

        /// <summary>Gets the Gateshead configuration.</summary>
        GatesheadConfigurationResponse GatesheadConfiguration { get; }

        /// <summary>Gets a value indicating whether a GH card is inserted.</summary>
        bool IsGatesheadCardInserted { get; }
    }

    /// <summary>
    /// Edits the Gateshead state of the system model.
    /// </summary>
    public interface ISystemModelGhEdit
    {
        /// <summary>Gets or sets the Gateshead configuration.</summary>
        GatesheadConfigurationResponse GatesheadConfiguration { get; set; }

        /// <summary>Gets or sets a value indicating whether a GH card is inserted.</summary>
        bool IsGatesheadCardInserted { get; set; }
    }

    /// <summary>
    /// A part that Xcalibur initializes at start-up.
    /// </summary>
    public interface IApplicationInit
    {
        /// <summary>Initializes what the start-up waits for.</summary>
        void InitCritical(ISystemModel model);

        /// <summary>Initializes what the start-up does not wait for.</summary>
        Task InitNonCritical(ISystemModel model);
    }

    /// <summary>
    /// The order of an <see cref="IApplicationInit"/> part's initialization, as MEF metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationInitAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInitAttribute"/> class.
        /// </summary>
        public ApplicationInitAttribute(int order)
        {
            Order = order;
        }

        /// <summary>Gets the order.</summary>
        public int Order { get; }
    }
}

namespace BrimerelFisher.Xcalibur.Service.Contract.Services
{
    /// <summary>
    /// Gives the clients of the Xcalibur service.
    /// </summary>
    public interface IServiceClientFactory
    {
        /// <summary>Gets the GH card client.</summary>
        IGhCardClient GetGhCardClient();
    }

    /// <summary>
    /// The application's controller.
    /// </summary>
    public interface IApplicationControllerBase
    {
        /// <summary>Raised when the application has initialized.</summary>
        event EventHandler ApplicationInitialized;

        /// <summary>Gets the system model.</summary>
        ISystemModel SystemModel { get; }

        /// <summary>Gets the user's settings.</summary>
        UserSettings UserSettings { get; }
    }

    /// <summary>
    /// The user's settings.
    /// </summary>
    public class UserSettings
    {
        /// <summary>Gets or sets a value indicating whether large icons are shown.</summary>
        public bool ShowLargeIcons { get; set; }
    }
}

namespace Brimerel.Xcalibur.Service.Contracts.Common.Client
{
    /// <summary>
    /// The Xcalibur service's GH card client.
    /// </summary>
    public interface IGhCardClient
    {
        /// <summary>Raised when a card is inserted or removed.</summary>
        event EventHandler<GhCardInsertedEventArgs> GhCardInsertedEventRaised;

        /// <summary>Raised when a card's optimization completes.</summary>
        event EventHandler<GhCardOptimizeCompletedEventArgs> GhCardOptimizeCompletedEventRaised;

        /// <summary>Raised when a card's optimization status changes.</summary>
        event EventHandler<GhCardOptimizationStatusEventArgs> GhCardOptimizationStatusEventRaised;

        /// <summary>Raised when a card fails.</summary>
        event EventHandler<GhCardFailureEventArgs> GhCardFailureEventRaised;

        /// <summary>Raised when a device source changes.</summary>
        event EventHandler<GhDeviceSourceChangedEventArgs> GhDeviceSourceChangedEventRaised;

        /// <summary>Raised when a device source is detected.</summary>
        event EventHandler<GhDeviceSourceDetectedEventArgs> GhDeviceSourceDetectedEventRaised;

        /// <summary>Raised when an equilibration request completes.</summary>
        event EventHandler<GhEquilibrateRequestCompletedEventArgs> GhEquilibrateRequestCompletedEventRaised;

        /// <summary>Gets a value indicating whether any card is inserted.</summary>
        Task<bool> IsAnyGhCardInserted();

        /// <summary>Gets the status of every card by id.</summary>
        Task<Dictionary<string, GhCardStatus>> GetGhCardStatusAll();

        /// <summary>Gets the Gateshead configuration; the call is cancelled when the service does not answer within the timeout.</summary>
        Task<GatesheadConfigurationResponse> GatesheadConfigurationResponse(int millisecondsTimeout = 0);

        /// <summary>Validates the default instrument methods.</summary>
        Task<DefaultMethodValidationResponse> ValidateDefaultMethod(string[] defaultInstrumentMethods);

        /// <summary>Validates an equilibration method for a card.</summary>
        Task<GhMethodValidationResponse> ValidateEquilibrateMethod(string cardId, string methodFileName);

        /// <summary>Starts a card's equilibration with a method.</summary>
        Task<bool> StartEquilibration(string cardId, string methodFileName);

        /// <summary>Stops a card's equilibration.</summary>
        Task<bool> StopEquilibration(string cardId);
    }

    /// <summary>
    /// The Xcalibur service's sequence data client.
    /// </summary>
    public interface ISequenceDataClient
    {
        /// <summary>Raised when the acquisition's state changes.</summary>
        event EventHandler<AcquisitionStateChangedEventArgs> AcquisitionStateChangedEventRaised;
    }

    /// <summary>
    /// The Xcalibur service's system monitor client.
    /// </summary>
    public interface ISystemMonitorClient
    {
        /// <summary>Raised when a device's status changes.</summary>
        event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChangedEventRaised;
    }
}

namespace Brimerel.Xcalibur.Service.Contract.Experiment
{
    /// <summary>
    /// Creates the extension information of sequences.
    /// </summary>
    public interface IExperimentManager
    {
        /// <summary>Creates a sequence's extension information with the capabilities asked for.</summary>
        SequenceExtensionInfo CreateSequenceExtensionInfo(CapabilityTypes capabilities);
    }

    /// <summary>
    /// Gives the capabilities' data.
    /// </summary>
    public interface ICapabilityManager
    {
        /// <summary>Creates the default data of each capability.</summary>
        Dictionary<CapabilityTypes, Dictionary<string, object>> CreateCapabilityDataDefaults(IEnumerable<CapabilityTypes> capabilities);
    }
}

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>The application's text.</summary>
    public static class AppStrings
    {
        /// <summary>The application's title.</summary>
        public const string ApplicationTitle = "Xcalibur";
    }

    /// <summary>The commands' text.</summary>
    public static class CommandStrings
    {
        /// <summary>The label of the Actions menu.</summary>
        public const string Action_TopMenu_MenuLabel = "_Actions";
    }
}
