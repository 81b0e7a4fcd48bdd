// Stand-in for the Xcalibur host: its services that the module imports, plain and in memory.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;

namespace BrimerelFisher.Xcalibur.StandIn
{
    /// <summary>
    /// The acquisition and its devices, in memory.
    /// </summary>
    [Export(typeof(IAcquisitionManager))]
    public class AcquisitionManager : IAcquisitionManager
    {
        private bool _paused;

        /// <summary>Gets the devices.</summary>
        public List<DeviceDetailStatus> Devices { get; } = new List<DeviceDetailStatus>();

        /// <summary>Gets the sequences queued for acquisition.</summary>
        public List<string> SequenceQueue { get; } = new List<string>();

        /// <summary>Gets a value indicating whether the acquisition was started.</summary>
        public bool IsStarted { get; private set; }

        /// <inheritdoc />
        public Task<IEnumerable<DeviceDetailStatus>> GetDeviceStatusInfo(string deviceName)
        {
            return Task.FromResult(Devices.Where(device => string.IsNullOrEmpty(deviceName) || device.Name == deviceName).ToList().AsEnumerable());
        }

        /// <summary>Sets a device's operating mode: On makes it Ready, and the service tells of the change.</summary>
        public void SetDeviceOperatingMode(string deviceName, DeviceOperatingModeEnum mode)
        {
            Devices.Single(device => device.Name == deviceName).DeviceStatus = mode == DeviceOperatingModeEnum.On ? DeviceStatusEnum.Ready : DeviceStatusEnum.Stopped;
            XcaliburService.At(ConfigurationManager.AppSettings["XcalServiceUri"]).ChangeDeviceStatus();
        }

        /// <inheritdoc />
        public Task<bool> IsPaused() => Task.FromResult(_paused);

        /// <inheritdoc />
        public Task<bool> Pause()
        {
            _paused = true;
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> Resume()
        {
            _paused = false;
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<bool> Start()
        {
            IsStarted = true;
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<string[]> GetSequenceQueue(string queueName) => Task.FromResult(SequenceQueue.ToArray());
    }

    /// <summary>
    /// The audit trail, in memory.
    /// </summary>
    [Export(typeof(IAuditTrailManager))]
    public class AuditTrailManager : IAuditTrailManager
    {
        private readonly List<string> _pending = new List<string>();

        /// <summary>Gets the records committed.</summary>
        public List<string> Records { get; } = new List<string>();

        /// <inheritdoc />
        public void LogEventRecord(string eventName, string comment, string details) => _pending.Add(eventName);

        /// <inheritdoc />
        public void CommitEvent()
        {
            Records.AddRange(_pending);
            _pending.Clear();
        }

        /// <inheritdoc />
        public void LogEventRecordAndCommit(string eventName, string comment, string details)
        {
            LogEventRecord(eventName, comment, details);
            CommitEvent();
        }
    }

    /// <summary>
    /// The log, on standard error.
    /// </summary>
    [Export(typeof(ILogger))]
    public class Logger : ILogger
    {
        /// <inheritdoc />
        public void Log(string message, string category) => Console.Error.WriteLine($"{category}: {message}");
    }

    /// <summary>
    /// The application's controller, with its system model.
    /// </summary>
    [Export(typeof(IApplicationControllerBase))]
    public class ApplicationController : IApplicationControllerBase
    {
        /// <inheritdoc />
        public event EventHandler ApplicationInitialized;

        /// <inheritdoc />
        public ISystemModel SystemModel { get; } = new SystemModel();

        /// <inheritdoc />
        public UserSettings UserSettings { get; } = new UserSettings();

        /// <summary>Tells the parts that the application has initialized.</summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The system model: it raises ModelChanged, with itself as sender, on each change.
    /// </summary>
    public class SystemModel : ISystemModel, ISystemModelGhEdit
    {
        private GatesheadConfigurationResponse _gatesheadConfiguration = new GatesheadConfigurationResponse();
        private bool _isGatesheadCardInserted;

        /// <inheritdoc />
        public event EventHandler ModelChanged;

        /// <inheritdoc />
        public GatesheadConfigurationResponse GatesheadConfiguration
        {
            get => _gatesheadConfiguration;
            set
            {
                _gatesheadConfiguration = value;
                ModelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public bool IsGatesheadCardInserted
        {
            get => _isGatesheadCardInserted;
            set
            {
                _isGatesheadCardInserted = value;
                ModelChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Creates the extension information of sequences.
    /// </summary>
    [Export(typeof(IExperimentManager))]
    public class ExperimentManager : IExperimentManager
    {
        /// <summary>Creates a capability for each flag asked for; the extra columns hold the GhCardPosition column.</summary>
        public SequenceExtensionInfo CreateSequenceExtensionInfo(CapabilityTypes capabilities)
        {
            var info = new SequenceExtensionInfo();
            if (capabilities.HasFlag(CapabilityTypes.ExtraColumns))
            {
                var extraColumns = new ExtraColumnsCapability();
                extraColumns.ExtraColumns["GhCardPosition"] = new ExtraColumnInfo { Name = "GhCardPosition" };
                info.Capabilities[CapabilityTypes.ExtraColumns] = extraColumns;
            }

            if (capabilities.HasFlag(CapabilityTypes.GhInfo))
            {
                info.Capabilities[CapabilityTypes.GhInfo] = new GhInfoCapability();
            }

            return info;
        }
    }

    /// <summary>
    /// Gives the capabilities' data.
    /// </summary>
    [Export(typeof(ICapabilityManager))]
    public class CapabilityManager : ICapabilityManager
    {
        /// <inheritdoc />
        public Dictionary<CapabilityTypes, Dictionary<string, object>> CreateCapabilityDataDefaults(IEnumerable<CapabilityTypes> capabilities)
        {
            return capabilities.ToDictionary(capability => capability, capability => new Dictionary<string, object>());
        }
    }
}
