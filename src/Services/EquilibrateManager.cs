/*
 * Shared MEF service that drives LC equilibration through the GhCard client and relays its
 * completion event. It also mirrors the acquisition busy state from sequence-data events. Callers
 * set CardId and MethodFileName before ValidateMethod, Equilibrate or Cancel, which pass those
 * values to the card client. AutoStartMs raises EquilibrateStart when every device reports Ready.
 * Otherwise it switches the devices on and waits on system-monitor device events until they are
 * all Ready. InitClient can be called again to swap clients, and it first detaches the handlers
 * from the old ones.
 */
using System.ComponentModel.Composition;
using System.Configuration;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Events;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Gateshead.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Gateshead.Services
{
   [PartCreationPolicy(CreationPolicy.Shared)]
   [Export(typeof(IEquilibrateManager))]
   internal class EquilibrateManager : IEquilibrateManager
   {
      /// <summary>
      /// The clients are not readonly because InitClient replaces them after construction.
      /// </summary>
      private IGhCardClient _ghCardClient;
      private readonly IAcquisitionManager _acquisitionManager;
      private ISystemMonitorClient _systemMonitorClient;
      private readonly ILogger _logger;
      private ISequenceDataClient _sequenceDataClient;
      private readonly IAuditTrailManager _auditTrailManager;
      public event EventHandler<GhEquilibrateRequestCompletedEventArgs> EquilibrateCompleted;

      public event EventHandler EquilibrateStart;
      public event EventHandler AcquisitionStatusChanged;
      [ImportingConstructor]
      public EquilibrateManager(IAcquisitionManager acquisitionManager, IAuditTrailManager auditTrailManager, ILogger logger)
      {
         _acquisitionManager = acquisitionManager;
         _logger = logger;
         _auditTrailManager = auditTrailManager;
         InitClient();
      }

      public void InitClient(IGhCardClient ghCardClient = null,
         ISequenceDataClient sequenceDataClient = null,
         ISystemMonitorClient systemMonitorClient = null)
      {
         // Detaching first means a second InitClient call does not leave handlers on the previous
         // clients, which would otherwise keep raising events.
         Dispose();

         // Clients passed in take precedence; only null arguments fall back to clients built from
         // the "XcalServiceUri" app setting.
         var serviceClientHelper = new ServiceClientHelper(ConfigurationManager.AppSettings["XcalServiceUri"]);
         _ghCardClient = ghCardClient ?? serviceClientHelper.GetGhCardClient();
         _sequenceDataClient = sequenceDataClient ?? serviceClientHelper.GetSequenceDataClient();
         _systemMonitorClient = systemMonitorClient ?? serviceClientHelper.GetSystemMonitorClient();
		  
         _ghCardClient.GhEquilibrateRequestCompletedEventRaised += GhCardClient_OnGhEquilibrateRequestCompletedEventRaised;
         // The device-status handler is deliberately not attached here; only AutoStartMs attaches
         // it, while it waits for devices to become ready.
         _sequenceDataClient.AcquisitionStateChangedEventRaised += SequenceDataClient_OnAcquisitionStateChangedEventRaised;
      }

      private void SequenceDataClient_OnAcquisitionStateChangedEventRaised(object sender, AcquisitionStateChangedEventArgs e)
      {
         IsAcquisitionRunning = e.Status.IsBusy;
         AcquisitionStatusChanged?.Invoke(null, EventArgs.Empty);
      }

      private void SystemMonitorClient_OnDeviceStatusChangedEventRaised(object sender, DeviceStatusChangedEventArgs e)
      {
         // Blocks the event thread with .Result until the device status list arrives, then
         // re-checks whether all devices are ready.
         var deviceStatusInfo = _acquisitionManager.GetDeviceStatusInfo(string.Empty).Result.ToList();
         var isReady = CheckDeviceStatusToReadyToDownload(deviceStatusInfo);

         if (isReady)
         {
            // Detaching before raising EquilibrateStart stops later status events from starting
            // equilibration again.
            _systemMonitorClient.DeviceStatusChangedEventRaised -= SystemMonitorClient_OnDeviceStatusChangedEventRaised;
            EquilibrateStart?.Invoke(null, EventArgs.Empty);
         }
      }

      private void GhCardClient_OnGhEquilibrateRequestCompletedEventRaised(object sender, GhEquilibrateRequestCompletedEventArgs e)
      {
         EquilibrateCompleted?.Invoke(null, e);
      }

      private static bool CheckDeviceStatusToReadyToDownload(IEnumerable<DeviceDetailStatus> deviceStatusInfo)
      {
         // All returns true for an empty list, so having no devices counts as ready.
         return deviceStatusInfo.All(deviceStatus => deviceStatus.DeviceStatus == DeviceStatusEnum.Ready);
      }

      private void Dispose()
      {
         if (_ghCardClient != null)
         {
            _ghCardClient.GhEquilibrateRequestCompletedEventRaised -= GhCardClient_OnGhEquilibrateRequestCompletedEventRaised;
         }
         if (_systemMonitorClient != null)
         {
            _systemMonitorClient.DeviceStatusChangedEventRaised -= SystemMonitorClient_OnDeviceStatusChangedEventRaised;
         }
         if (_sequenceDataClient != null)
         {
            _sequenceDataClient.AcquisitionStateChangedEventRaised -= SequenceDataClient_OnAcquisitionStateChangedEventRaised;
         }
      }

      public async Task<bool> Cancel()
      {
         try
         {
            // Any exception is logged and reported as false, the same result as a refused stop.
            return await _ghCardClient.StopEquilibration(CardId);
         }
         catch (Exception ex)
         {
            _logger.LogError(string.Format("Error at equilibrate stop  : {0}", ex));
            return false;
         }
      }

      public async Task<bool> Equilibrate()
      {
         try
         {
            return await _ghCardClient.StartEquilibration(CardId, MethodFileName);
         }
         catch (Exception ex)
         {
            _logger.LogError(string.Format("Error at equilibrate start  : {0}", ex));
            return false;
         }
      }

      public async Task<GhMethodValidationResponse> ValidateMethod()
      {
         // On failure the caller gets this default-constructed response rather than null.
         var result = new GhMethodValidationResponse();
         try
         {
            result = await _ghCardClient.ValidateEquilibrateMethod(CardId, MethodFileName);
            return result;
         }
         catch (Exception ex)
         {
            _logger.LogError($"Error at equilibrate ValidateMethod : {ex}");
         }
         return result;
      }

      public async Task<bool> AutoStartMs()
      {
         var deviceStatusInfo = await _acquisitionManager.GetDeviceStatusInfo(string.Empty);
         var isReady = CheckDeviceStatusToReadyToDownload(deviceStatusInfo);
         // For example, statuses [Ready, Ready] start at once, while [Ready, Standby] take the
         // waiting branch below.
         if (isReady)
         {
            EquilibrateStart?.Invoke(null, EventArgs.Empty);
         }
         else
         {
            // Subscribing before switching devices on ensures no Ready transition caused by the
            // mode change is missed.
            _systemMonitorClient.DeviceStatusChangedEventRaised += SystemMonitorClient_OnDeviceStatusChangedEventRaised;
            foreach (var deviceStatus in deviceStatusInfo)
            {
               // Devices that are Stopped or Stopping are left alone. Every other device,
               // including ones already Ready, is set On, and each change is audited and committed
               // separately.
               if (deviceStatus.DeviceStatus != DeviceStatusEnum.Stopped && deviceStatus.DeviceStatus != DeviceStatusEnum.Stopping)
               {
                  _acquisitionManager.SetDeviceOperatingMode(deviceStatus.Name, DeviceOperatingModeEnum.On);
                  _auditTrailManager.LogEventRecord(string.Format(AuditTrailStrings.ChangeDeviceMode, deviceStatus.Name, AuditTrailStrings.DeviceModeOn), string.Empty, string.Empty);
                  _auditTrailManager.CommitEvent();
               }
            }
         }
         // Returns true whether equilibration started now or is still waiting for devices.
         return true;
      }
      /// <summary>
      /// Set from acquisition-state events via IsBusy.
      /// </summary>
      public bool IsAcquisitionRunning { get; set; }

      public async Task<bool> IsAcquisitionPaused()
      {
         return await _acquisitionManager.IsPaused();
      }

      public async Task<bool> PauseAcquisition()
      {
         return await _acquisitionManager.Pause();
      }

      /// <summary>
      /// Plain state flags set by view models, such as WaitingRequested from the confirmation
      /// dialog.
      /// </summary>
      public bool IsEquilibrating { get; set; }
      public bool WaitingRequested { get; set; }
      public string MethodFileName { get; set; }
      public string CardId { get; set; }
      public AcquisitionStepEnum AcquisitionAction { get; set; }
   }
}
