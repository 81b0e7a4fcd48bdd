/*
 * Tests of the equilibrate manager and its two view models. Each test starts a host over the
 * in-memory Xcalibur service with a full Gateshead configuration and a single inserted card. The
 * tests stand in for the instrument by calling the service's event-raising methods. They reach the
 * host's acquisition and audit-trail managers through their concrete types, to seed devices and to
 * read the records written. They then check the manager's events, return values and error log.
 * Method validation goes to the file system: the service calls a method valid only when its name,
 * with the extension changed to .meth, exists as a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.StandIn;
using Xunit;

namespace BrimerelFisher.Xcalibur.Gateshead.Tests
{
    public class EquilibrateTests
    {
        /// <summary>
        /// The only device is already Ready, so AutoStartMs has nothing to switch on:
        /// EquilibrateStart fires once and the audit trail gets no record.
        /// </summary>
        [Fact]
        public async Task AutoStartMs_WithEveryDeviceReady_RaisesEquilibrateStartAtOnce()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                ((AcquisitionManager)host.Get<IAcquisitionManager>()).Devices.Add(new DeviceDetailStatus { Name = "MS", DeviceStatus = DeviceStatusEnum.Ready });
                var manager = host.Get<IEquilibrateManager>();
                var started = 0;
                manager.EquilibrateStart += (sender, e) => started++;

                Assert.True(await manager.AutoStartMs());

                // The count is read right after the awaited call, so the event must have fired
                // before AutoStartMs finished.
                Assert.Equal(1, started);
                Assert.Empty(((AuditTrailManager)host.Get<IAuditTrailManager>()).Records);
            }
        }

        /// <summary>
        /// LC starts NotReady, so AutoStartMs switches it on and logs that, yet EquilibrateStart is
        /// expected only once a device-status event arrives with every device Ready.
        /// </summary>
        [Fact]
        public async Task AutoStartMs_WithADeviceNotReady_TurnsTheDevicesOn_AndRaisesEquilibrateStartOnceAllAreReady()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var acquisition = (AcquisitionManager)host.Get<IAcquisitionManager>();
                acquisition.Devices.Add(new DeviceDetailStatus { Name = "MS", DeviceStatus = DeviceStatusEnum.Ready });
                acquisition.Devices.Add(new DeviceDetailStatus { Name = "LC", DeviceStatus = DeviceStatusEnum.NotReady });
                var manager = host.Get<IEquilibrateManager>();
                var started = 0;
                manager.EquilibrateStart += (sender, e) => started++;

                await manager.AutoStartMs();
                // The service raises its device-status-changed event with empty args; the
                // assertions below expect the manager to re-check its devices on it and then raise
                // the pending start.
                host.Service.ChangeDeviceStatus();

                Assert.Equal(1, started);
                // The device entries in the list itself are expected to be changed to Ready, not
                // replaced.
                Assert.All(acquisition.Devices, device => Assert.Equal(DeviceStatusEnum.Ready, device.DeviceStatus));
                Assert.Contains("Device LC mode changed to On", ((AuditTrailManager)host.Get<IAuditTrailManager>()).Records);
            }
        }

        /// <summary>
        /// A Stopped device is left alone: only the NotReady LC is switched on.
        /// </summary>
        [Fact]
        public async Task AutoStartMs_LeavesAStoppedDeviceOff()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var acquisition = (AcquisitionManager)host.Get<IAcquisitionManager>();
                acquisition.Devices.Add(new DeviceDetailStatus { Name = "LC", DeviceStatus = DeviceStatusEnum.NotReady });
                acquisition.Devices.Add(new DeviceDetailStatus { Name = "AS", DeviceStatus = DeviceStatusEnum.Stopped });

                await host.Get<IEquilibrateManager>().AutoStartMs();

                // AS was added second, so it sits at index 1.
                Assert.Equal(DeviceStatusEnum.Stopped, acquisition.Devices[1].DeviceStatus);
                // Comparing the whole record list proves that exactly one record was written, and
                // none for AS.
                Assert.Equal(new[] { "Device LC mode changed to On" }, ((AuditTrailManager)host.Get<IAuditTrailManager>()).Records);
            }
        }

        /// <summary>
        /// The name is a GUID in the temp folder, so no file for it exists before the test. The
        /// service checks "&lt;temp&gt;/&lt;guid&gt;.meth", since Path.ChangeExtension appends
        /// .meth to a name with no extension.
        /// </summary>
        [Fact]
        public async Task ValidateMethod_IsValidOnlyForAMethodFileThatExists()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var manager = host.Get<IEquilibrateManager>();
                manager.CardId = "1";
                var method = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                manager.MethodFileName = method;

                var missing = await manager.ValidateMethod();
                // The empty .meth file exists only between the two calls and is deleted before any
                // assertion runs.
                File.WriteAllText(method + ".meth", string.Empty);
                var existing = await manager.ValidateMethod();
                File.Delete(method + ".meth");

                // The service puts one shared response object in both the LC and MS slots, so
                // checking the LC side of the missing case covers both.
                Assert.False(missing.LcMethodValidationResponse.IsValid);
                Assert.NotEmpty(missing.LcMethodValidationResponse.Error);
                Assert.True(existing.LcMethodValidationResponse.IsValid);
                Assert.True(existing.MsMethodValidationResponse.IsValid);
            }
        }

        /// <summary>
        /// Card "9" is not in the service's card table, so its start and stop calls throw
        /// FaultException. The manager is expected to catch it, return false and write an error
        /// line.
        /// </summary>
        [Fact]
        public async Task EquilibrateAndCancel_GiveFalseAndLog_WhenTheServiceRefusesTheCard()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var manager = host.Get<IEquilibrateManager>();
                manager.CardId = "9";
                var log = new StringWriter();
                var error = Console.Error;
                // Console.Error is captured in a StringWriter, and the finally block restores it
                // even when an assertion fails.
                Console.SetError(log);
                try
                {
                    Assert.False(await manager.Equilibrate());
                    Assert.False(await manager.Cancel());
                }
                finally
                {
                    Console.SetError(error);
                }

                Assert.Contains("Error at equilibrate start", log.ToString());
                Assert.Contains("Error at equilibrate stop", log.ToString());
            }
        }

        /// <summary>
        /// The host's card "1" is known to the service, so Equilibrate and Cancel both succeed
        /// here.
        /// </summary>
        [Fact]
        public async Task ServiceEvents_ReachTheManager()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var manager = host.Get<IEquilibrateManager>();
                manager.CardId = "1";
                var acquisitionChanges = 0;
                var completed = new List<EquilibrateRequestType>();
                manager.AcquisitionStatusChanged += (sender, e) => acquisitionChanges++;
                manager.EquilibrateCompleted += (sender, e) => completed.Add(e.RequestType);

                host.Service.ChangeAcquisitionState(true);
                Assert.True(await manager.Equilibrate());
                host.Service.CompleteEquilibration(EquilibrateRequestType.GoToConditioningComposition);
                // On stop, the service raises a completion event of type GoToStopComposition by
                // itself, which is why the list below has a second entry.
                Assert.True(await manager.Cancel());

                Assert.True(manager.IsAcquisitionRunning);
                Assert.Equal(1, acquisitionChanges);
                // The order is checked too: first the completion raised directly, then the one
                // raised by the stop.
                Assert.Equal(new[] { EquilibrateRequestType.GoToConditioningComposition, EquilibrateRequestType.GoToStopComposition }, completed.ToArray());
            }
        }

        /// <summary>
        /// OK is enabled only when Stop or Wait is chosen. Executing it with Wait should set the
        /// manager's WaitingRequested and close with a true dialog result.
        /// </summary>
        [Fact]
        public async Task ConfirmationOk_CanExecuteOnlyWithWaitOrStop_AndWaitSetsWaitingRequested()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var manager = host.Get<IEquilibrateManager>();
                var viewModel = new EquilibrateConfirmationViewModel(manager, null);
                // Stays null unless CloseWindowRequested fires, so the final Assert.True also
                // proves that the event was raised.
                bool? dialogResult = null;
                viewModel.CloseWindowRequested += (sender, e) => dialogResult = e.DialogResult;

                Assert.False(viewModel.OkCommand.CanExecute(null));
                viewModel.StopRequested = true;
                Assert.True(viewModel.OkCommand.CanExecute(null));
                viewModel.StopRequested = false;
                viewModel.WaitRequested = true;
                Assert.True(viewModel.OkCommand.CanExecute(null));

                viewModel.OkCommand.Execute(null);

                Assert.True(manager.WaitingRequested);
                Assert.True(dialogResult);
            }
        }

        /// <summary>
        /// The LC equilibrate command needs a method file name before it can run.
        /// </summary>
        [Fact]
        public async Task EquilibrateLc_CanExecuteOnlyWithAMethod_AndCancelClosesWithFalse()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var viewModel = new EquilibrateLcViewModel(null, host.Get<IEquilibrateManager>(), null);
                bool? dialogResult = null;
                viewModel.CloseWindowRequested += (sender, e) => dialogResult = e.DialogResult;

                Assert.False(viewModel.EquilibrateLcCommand.CanExecute(null));
                viewModel.MethodFileName = "method";
                Assert.True(viewModel.EquilibrateLcCommand.CanExecute(null));

                viewModel.CancelCommand.Execute(null);

                // xUnit's Assert.False fails on a null bool?, so this also proves that
                // CloseWindowRequested fired with false.
                Assert.False(dialogResult);
            }
        }
    }
}
