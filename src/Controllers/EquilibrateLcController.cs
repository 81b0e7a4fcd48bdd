/*
 * Drives LC equilibration from one toolbar toggle and one Action-menu entry that share a single
 * command. The command either opens a method dialog, validates the chosen method and auto-starts
 * MS, or cancels a running equilibration, depending on acquisition and queue state. Events from
 * the equilibrate manager then pause acquisition, start equilibration, and on completion resume or
 * start acquisition. Throughout, the controller keeps the two UI items' enabled state, Start/Stop
 * labels and icons in step with the manager's IsEquilibrating, WaitingRequested and
 * AcquisitionAction flags, and writes audit-trail records for each outcome.
 */
using System;


using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

using System.Windows;

using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using BrimerelFisher.Xcalibur.Gateshead.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Dispatcher = System.Windows.Threading.Dispatcher;
using IMessageBoxService = BrimerelFisher.UXLibrary.Common.Services.IMessageBoxService;
using ILogger = BrimerelFisher.UXLibrary.Common.Logging.ILogger;
using LoggerFacadeExtensions = BrimerelFisher.UXLibrary.Common.Logging.LoggerFacadeExtensions;
using IToolBarService = BrimerelFisher.Xcalibur.Framework.UI.ToolBar.IToolBarService;
using ToolBarCommandItem = BrimerelFisher.Xcalibur.Framework.UI.ToolBar.ToolBarCommandItem;
using ToolBarTriStateCommandItem = BrimerelFisher.Xcalibur.Framework.UI.ToolBar.ToolBarTriStateCommandItem;
using CommandStrings = BrimerelFisher.Xcalibur.Localization.CommandStrings;
using IMenuService = BrimerelFisher.Xcalibur.Framework.UI.Menu.IMenuService;
using MenuCommandItem = BrimerelFisher.Xcalibur.Framework.UI.Menu.MenuCommandItem;
using MenuGroupItemExtension = BrimerelFisher.Xcalibur.Framework.UI.Menu.MenuGroupItemExtension;
using MenuGroupItem = BrimerelFisher.Xcalibur.Framework.UI.Menu.MenuGroupItem;
using IMenuItemBase = BrimerelFisher.Xcalibur.Framework.UI.Menu.IMenuItemBase;

namespace BrimerelFisher.Xcalibur.Gateshead.Controllers
{

    [Export(typeof(IEquilibrateLcController))]
    internal class EquilibrateLcController : IEquilibrateLcController, IDisposable
    {
        /// <summary>
        /// Captured from the thread that constructs the controller;
        /// UpdateEquilibrateLcToolbarAndMenuItem marshals every label and icon change onto it, so
        /// async continuations and manager events can touch the items.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        private const string EquilibrateStartToolbarRegularImageSource = "/BrimerelFisher.Xcalibur.Gateshead.Parts;component/Resources/Images/ToolBar_EquilibrateStart.png";
        private const string EquilibrateStartToolbarLargeImageSource = "/BrimerelFisher.Xcalibur.Gateshead.Parts;component/Resources/Images/ToolBar_EquilibrateStart_Large.png";
        private const string EquilibrateStopToolbarRegularImageSource = "/BrimerelFisher.Xcalibur.Gateshead.Parts;component/Resources/Images/ToolBar_EquilibrateStop.png";
        private const string EquilibrateStopToolbarLargeImageSource = "/BrimerelFisher.Xcalibur.Gateshead.Parts;component/Resources/Images/ToolBar_EquilibrateStop_Large.png";

        private readonly IMessageBoxService _messageBoxService;
        private readonly IToolBarService _toolBarService;
        private readonly IMenuService _menuService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IModalDialogService _modalDialogService;
        private readonly IEquilibrateManager _equilibrateManager;
        private readonly IApplicationControllerBase _applicationController;
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly ILogger _logger;
        private readonly IAuditTrailManager _auditTrailManager;
        /// <summary>
        /// Held after the dialog closes so the edited MethodFileName can be read back;
        /// GetOrCreateViewModel may hand back the same instance on later openings.
        /// </summary>
        private EquilibrateLcViewModel _equilibrateLcViewModel;
        /// <summary>
        /// The toolbar toggle and the menu item below are always enabled, disabled and relabelled
        /// together, so both must be updated at every state change.
        /// </summary>
        private ToolBarTriStateCommandItem _openEquilibrateBarTriStateCommandItem;
        private MenuCommandItem _equilibrateMenuItem;
        /// <summary>
        /// Backing field for MethodFileName; write it only through the property so the equilibrate
        /// manager sees the same value.
        /// </summary>
        private string _methodFileName;
        private bool _isDisposed;

        /// <summary>
        /// Gets the EquilibrateLcCommand
        /// </summary>
        public ICommand EquilibrateLcCommand { get; }

        /// <summary>
        /// Gets or sets the MethodFileName
        /// </summary>
        private string MethodFileName
        {
            get => _methodFileName;
            // Every assignment is mirrored into the equilibrate manager, which validates and runs
            // the method under this name.
            set
            {
                _methodFileName = value;
                _equilibrateManager.MethodFileName = _methodFileName;
            }
        }

        /// <summary>
        /// Gets the list of ToolBar command items.
        /// </summary>
        public IList<ToolBarCommandItem> ToolBarItems { get; private set; }

        /// <summary>
        /// Gets the list of MenuItems
        /// </summary>
        public IList<IMenuItemBase> MenuItems { get; private set; }

        [ImportingConstructor]
        public EquilibrateLcController(
            IViewModelFactory viewModelFactory,
            IToolBarService toolbarService,
            IMenuService menuService,
            IMessageBoxService messageBoxService,
            IModelessDialogService modelessDialogService,
            IModalDialogService modalDialogService,
            IApplicationControllerBase applicationController,
            ILogger logger,
            IEquilibrateManager equilibrateManager,
            IAcquisitionManager acquisitionManager,
            IAuditTrailManager auditTrailManager)
        {
            _equilibrateManager = equilibrateManager;
            _messageBoxService = messageBoxService;
            _modalDialogService = modalDialogService;
            _toolBarService = toolbarService;
            _applicationController = applicationController;
            _menuService = menuService;
            _viewModelFactory = viewModelFactory;
            _acquisitionManager = acquisitionManager;
            _logger = logger;
            _auditTrailManager = auditTrailManager;

            // Handlers are attached before the menu and toolbar items exist, and each handler
            // dereferences those items, so this relies on no event being raised during
            // construction.
            applicationController.SystemModel.ModelChanged += OnModelChanged;
            equilibrateManager.EquilibrateCompleted += OnEquilibrateCompleted;
            equilibrateManager.AcquisitionStatusChanged += OnAcquisitionStatusChanged;

            // Both UI items bind to this one command; CanExecute never blocks it, so availability
            // is governed only by the items' IsEnabled flags.
            EquilibrateLcCommand = new AsyncCommand(EquilibrateLcCommandExecute, CanExecuteOpenEquilibrateLCDialog);
            _equilibrateManager.EquilibrateStart += OnEquilibrateStart;
            // The menu must be built before the toolbar: CreateToolbar passes _equilibrateMenuItem
            // into the label update, which would receive null if this order were swapped.
            CreateMenuBar();
            CreateToolbar();
        }

        private void OnAcquisitionStatusChanged(object sender, EventArgs e)
        {
            // Skipped while WaitingRequested is set, because OnEquilibrateCompleted will then
            // start or resume acquisition itself and reset the items afterwards.
            if (!_equilibrateManager.WaitingRequested)
            {
                _openEquilibrateBarTriStateCommandItem.IsEnabled = !_equilibrateManager.IsAcquisitionRunning;
                _equilibrateMenuItem.IsEnabled = !_equilibrateManager.IsAcquisitionRunning;
                // Passing isAcquisitionIdle = false while acquisition runs replaces the toolbar
                // label with the "acquisition running" text; the menu label keeps Start/Stop.
                UpdateEquilibrateLcToolbarAndMenuItem(_openEquilibrateBarTriStateCommandItem,
                    _equilibrateMenuItem, !_equilibrateManager.IsAcquisitionRunning);
            }
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            // The sender is taken as the model; a sender of any other type is ignored and
            // visibility is left as it was.
            var model = sender as ISystemModel;

            if (model != null)
            {
                // Both items start hidden (see CreateToolbar) and appear only under a full
                // Gatehead configuration.
                var isVisible = model.GatesheadConfiguration.IsFullGatesheadConfiguration;
                _openEquilibrateBarTriStateCommandItem.IsVisible = isVisible;
                _equilibrateMenuItem.IsVisible = isVisible;
            }
        }

        private void OnEquilibrateStart(object sender, EventArgs e)
        {
            EquilibrateStart();
        }

        private void OnEquilibrateCompleted(object sender, GhEquilibrateRequestCompletedEventArgs e)
        {
            // Acts only when this controller believes an equilibration is in progress; a
            // completion arriving when none is running is ignored entirely.
            if (_equilibrateManager.IsEquilibrating)
            {
                string message = string.Empty;
                // Cleared before the final label update so the items revert to Start.
                _equilibrateManager.IsEquilibrating = false;
                if (e.Completed)
                {
                    if (e.RequestType == EquilibrateRequestType.GoToConditioningComposition)
                    {
                        // Request types other than the conditioning and stop compositions leave
                        // the message empty, and an empty message box is still shown.
                        message = EquilibrateLC.EquilibrateLCCompleteMessage;
                    }
                    else
                    {
                        if (e.RequestType == EquilibrateRequestType.GoToStopComposition)
                        {
                            message = EquilibrateLC.EquilibrateLCStopMessage;
                        }
                    }

                    ShowMessage(message, MessageBoxImage.Asterisk);
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.LCEquilibrationComplete, "", "");
                }
                else
                {
                    message = $"Error while processing request. \n {e.ErrorId}:{e.Error}";
                    ShowMessage(message, MessageBoxImage.Exclamation);
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.LCEquilibrationCompleteError, "", "");
                    _logger.LogError(message);
                }

                // These calls block on the async results. Both items are disabled when acquisition
                // is paused with queued work, or when an acquisition start is pending, so the user
                // cannot equilibrate again before acquisition carries on.
                if (_equilibrateManager.IsAcquisitionPaused().Result && IsAcquisitionQueueBusy().Result)
                {
                    _openEquilibrateBarTriStateCommandItem.IsEnabled = false;
                    _equilibrateMenuItem.IsEnabled = false;
                }
                else
                {
                    if (_equilibrateManager.AcquisitionAction == AcquisitionStepEnum.Start)
                    {
                        _openEquilibrateBarTriStateCommandItem.IsEnabled = false;
                        _equilibrateMenuItem.IsEnabled = false;
                    }
                }

                // WaitingRequested means an acquisition action was deferred until equilibration
                // ended. A Start action starts acquisition; any other action resumes it. In either
                // case the action is reset to None so it runs only once.
                if (_equilibrateManager.WaitingRequested)
                {
                    _equilibrateManager.WaitingRequested = false;
                    if (_equilibrateManager.AcquisitionAction == AcquisitionStepEnum.Start)
                    {
                        StartAcquisition();
                        _equilibrateManager.AcquisitionAction = AcquisitionStepEnum.None;
                    }
                    else
                    {
                        _acquisitionManager.Resume();
                        _equilibrateManager.AcquisitionAction = AcquisitionStepEnum.None;
                    }
                }
                else
                {
                    // With no deferred request, acquisition that was paused for equilibration is
                    // resumed.
                    _acquisitionManager.Resume();
                }

                // Only labels and icons are refreshed here; the IsEnabled values chosen above are
                // left as they are.
                UpdateEquilibrateLcToolbarAndMenuItem(_openEquilibrateBarTriStateCommandItem,
                    _equilibrateMenuItem, true);
            }
        }

        /// <summary>
        /// The start is audited as an analysis start, recorded and committed in two separate steps.
        /// </summary>
        private void StartAcquisition()
        {
            _acquisitionManager.Start();
            _auditTrailManager.LogEventRecord(AuditTrailStrings.AnalysisStartEventName, "", "");
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// A true result from Cancel is audited as a stop. A false result shows and logs an error
        /// and leaves IsEquilibrating unchanged.
        /// </summary>
        private async Task CancelEquilibrateExecute()
        {
            var result = await _equilibrateManager.Cancel();
            if (result)
            {
                _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.LCEquilibrationStopped, "", "");
            }
            else
            {
                var error = EquilibrateLC.EquilibrateLCStopError;
                ShowMessage(error, MessageBoxImage.Exclamation);
                _logger.LogError(error);
            }
        }

        private void ShowMessage(string message, MessageBoxImage image)
        {
            _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, image);
        }

        private bool CanExecuteOpenEquilibrateLCDialog()
        {
            return true;
        }

        /// <summary>
        /// Decision table. An idle acquisition with an empty queue opens the dialog, or cancels if
        /// already equilibrating. A running acquisition or busy queue still allows cancelling an
        /// active equilibration and otherwise reports a validation error. Example: acquisition
        /// running and not equilibrating shows EquilibarteLCAcqValidationError.
        /// </summary>
        private async Task EquilibrateLcCommandExecute()
        {
            if (!IsAcquisitionRunning() && !await IsAcquisitionQueueBusy())
            {
                if (!_equilibrateManager.IsEquilibrating)
                {
                    await OpenEquilibrateLcDialog();
                }
                else
                {
                    await CancelEquilibrateExecute();
                }

            }
            else
            {
                if (_equilibrateManager.IsEquilibrating)
                {
                    await CancelEquilibrateExecute();
                }
                else
                {
                    var error = EquilibrateLC.EquilibarteLCAcqValidationError;
                    ShowMessage(error, MessageBoxImage.Exclamation);
                    _logger.LogError(error);
                }
            }
        }

        private async Task OpenEquilibrateLcDialog()
        {
            // The current method name is pushed into the view model so the dialog opens with the
            // last choice.
            _equilibrateLcViewModel = _viewModelFactory.GetOrCreateViewModel<EquilibrateLcViewModel>();
            _equilibrateLcViewModel.MethodFileName = MethodFileName;
            var dialogResult = _modalDialogService.ShowModalDialog(_equilibrateLcViewModel,
                new WindowOptions { IsUserClosable = true, IsUserSizable = true });
            // Only a result that converts to true continues; cancelling the dialog changes
            // nothing.
            if (Convert.ToBoolean(dialogResult))
            {
                MethodFileName = _equilibrateLcViewModel.MethodFileName;
                // The card identifier is set on the manager before validation so the following
                // calls target that card.
                _equilibrateManager.CardId = "2";

                try
                {
                    // Items are disabled for the validate-and-autostart sequence so the command
                    // cannot be re-entered; on success they stay disabled until EquilibrateStart
                    // re-enables them.
                    _openEquilibrateBarTriStateCommandItem.IsEnabled = false;
                    _equilibrateMenuItem.IsEnabled = false;
                    UpdateEquilibrateLcToolbarAndMenuItem(_openEquilibrateBarTriStateCommandItem,
                        _equilibrateMenuItem, true);
                    GhMethodValidationResponse result = await _equilibrateManager.ValidateMethod();
                    string error = EquilibrateLC.EquilibrateLCValidationError;
                    // Either half failing rejects the method. Example: LC invalid with error text
                    // and MS valid produces the base message plus one "\nError:" block for LC.
                    if (!result.LcMethodValidationResponse.IsValid ||
                        !result.MsMethodValidationResponse.IsValid)
                    {
                        if (!string.IsNullOrEmpty(result.LcMethodValidationResponse.Error))
                        {
                            error = error + "\nError:" + result.LcMethodValidationResponse.ErrorId + "\n" +
                                    result.LcMethodValidationResponse.Error;
                        }

                        if (!string.IsNullOrEmpty(result.MsMethodValidationResponse.Error))
                        {
                            error = error + "\nError:" + result.MsMethodValidationResponse.ErrorId + "\n" +
                                    result.MsMethodValidationResponse.Error;
                        }

                        ShowMessage(error, MessageBoxImage.Exclamation);
                        _logger.LogError(error);
                        // On rejection the items are re-enabled and relabelled so the user can try
                        // again with another method.
                        _openEquilibrateBarTriStateCommandItem.IsEnabled = true;
                        _equilibrateMenuItem.IsEnabled = true;
                        UpdateEquilibrateLcToolbarAndMenuItem(_openEquilibrateBarTriStateCommandItem,
                            _equilibrateMenuItem, true);
                        return;
                    }

                    await _equilibrateManager.AutoStartMs();
                }
                catch (Exception e)
                {
                    // After an exception the items are re-enabled, but their labels and icons are
                    // not refreshed here.
                    _logger.LogError(e);
                    _openEquilibrateBarTriStateCommandItem.IsEnabled = true;
                    _equilibrateMenuItem.IsEnabled = true;
                }
            }
        }

        private async Task<bool> IsAcquisitionQueueBusy()
        {
            string[] queue = await _acquisitionManager.GetSequenceQueue("");
            // A null queue gives a null length, and null compared with 0 is false, so a null queue
            // counts as not busy.
            return queue?.Length > 0;
        }

        /// <summary>
        /// Runs in response to the manager's EquilibrateStart event. It flags equilibration first,
        /// pauses acquisition unless it is already paused, and then asks the manager to
        /// equilibrate.
        /// </summary>
        private async void EquilibrateStart()
        {
            var paused = await _equilibrateManager.IsAcquisitionPaused();
            // Set before pausing so concurrent handlers see an equilibration in progress; each
            // failure path below clears it again.
            _equilibrateManager.IsEquilibrating = true;
            if (!paused)
            {
                // The pause result replaces the flag, so a failed pause takes the error branch
                // below.
                paused = await _equilibrateManager.PauseAcquisition();
            }
            string message;
            if (paused)
            {
                var result = await _equilibrateManager.Equilibrate();
                if (!result)
                {
                    message = EquilibrateLC.EquilibrateLCStartError;
                    ShowMessage(message, MessageBoxImage.Asterisk);
                    _equilibrateManager.IsEquilibrating = false;
                    // After a failed start, acquisition is resumed because this method paused it,
                    // or found it paused, for the equilibration.
                    await _acquisitionManager.Resume();
                }
                else
                {
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.LCEquilibrationStarted, "", "");
                    // The app setting must exist and parse as an integer number of milliseconds,
                    // otherwise int.Parse throws; the sleep runs on the current thread before the
                    // "started" message appears.
                    System.Threading.Thread.Sleep(int.Parse(ConfigurationManager.AppSettings["EquilibrateLcStartupDelay"]));
                    message = EquilibrateLC.EquilibrateLCStartedMessage;
                    ShowMessage(message, MessageBoxImage.Asterisk);
                }

                // Re-enables the items that OpenEquilibrateLcDialog disabled; with IsEquilibrating
                // still true after success, the update switches them to Stop.
                _openEquilibrateBarTriStateCommandItem.IsEnabled = true;
                _equilibrateMenuItem.IsEnabled = true;
                UpdateEquilibrateLcToolbarAndMenuItem(_openEquilibrateBarTriStateCommandItem,
                    _equilibrateMenuItem);
            }
            else
            {
                // When pausing fails, the flag is cleared and an error is shown; the items'
                // IsEnabled state is not changed on this path.
                _equilibrateManager.IsEquilibrating = false;
                message = EquilibrateLC.EquilibrateLCPauseError;
                ShowMessage(message, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Runs synchronously on the captured dispatcher. IsEquilibrating chooses the Stop or Start
        /// image and label for both items. A non-idle acquisition then overrides the toolbar label
        /// only, and ChangeImage picks the regular or large image from the user's icon setting.
        /// </summary>
        private void UpdateEquilibrateLcToolbarAndMenuItem(ToolBarTriStateCommandItem toolBarToggleItem,
            MenuCommandItem equilibrateMenuItem, bool isAcquisitionIdle = true)
        {
            _dispatcher.Invoke(() =>
            {
                if (_equilibrateManager.IsEquilibrating)
                {
                    toolBarToggleItem.RegularImageSource = EquilibrateStopToolbarRegularImageSource;
                    toolBarToggleItem.LargeImageSource = EquilibrateStopToolbarLargeImageSource;
                    toolBarToggleItem.DisplayName = EquilibrateLC.EquilibrateMenuStop;
                    equilibrateMenuItem.DisplayName = EquilibrateLC.EquilibrateMenuStop;
                }
                else
                {
                    toolBarToggleItem.RegularImageSource = EquilibrateStartToolbarRegularImageSource;
                    toolBarToggleItem.LargeImageSource = EquilibrateStartToolbarLargeImageSource;
                    toolBarToggleItem.DisplayName = EquilibrateLC.EquilibrateMenuStart;
                    equilibrateMenuItem.DisplayName = EquilibrateLC.EquilibrateMenuStart;
                }

                if (!isAcquisitionIdle)
                {
                    toolBarToggleItem.DisplayName = EquilibrateLC.EquilibrateMenuAcquisitionRunning;
                }

                toolBarToggleItem.ChangeImage(_applicationController.UserSettings.ShowLargeIcons);
            });
        }

        private void CreateToolbar()
        {
            // The toolbar entry is a tri-state item whose images are swapped between Start and
            // Stop by UpdateEquilibrateLcToolbarAndMenuItem.
            var equilibrateLcCommandItem = _toolBarService.CreateToolBarTriStateCommandItem();
            equilibrateLcCommandItem.RegularImageSource = EquilibrateStartToolbarRegularImageSource;
            equilibrateLcCommandItem.LargeImageSource = EquilibrateStartToolbarLargeImageSource;
            UpdateEquilibrateLcToolbarAndMenuItem(equilibrateLcCommandItem, _equilibrateMenuItem);
            equilibrateLcCommandItem.Command = EquilibrateLcCommand;
            // The item passes itself as the command parameter; EquilibrateLcCommandExecute takes
            // no parameter and does not read it.
            equilibrateLcCommandItem.CommandParameter = equilibrateLcCommandItem;
            // Hidden until OnModelChanged reports a full configuration.
            equilibrateLcCommandItem.IsVisible = false;
            _openEquilibrateBarTriStateCommandItem = equilibrateLcCommandItem;
            ToolBarItems = new[] { equilibrateLcCommandItem };
        }

        void CreateMenuBar()
        {
            MenuItems = new List<IMenuItemBase>();
            BuildActionMenu();
        }

        void BuildActionMenu()
        {
            // Creates a top-level Action group; the equilibrate entry is added to it with Order
            // 2000, which positions it among the group's entries.
            var actionMenu = _menuService.CreateMenuGroupItem();
            actionMenu.DisplayName = CommandStrings.Action_TopMenu_MenuLabel;
            MenuItems.Add(actionMenu);

            _equilibrateMenuItem = _menuService.CreateMenuCommandItem();
            // Starts with the Start label; UpdateEquilibrateLcToolbarAndMenuItem later switches it
            // to Stop.
            _equilibrateMenuItem.DisplayName = EquilibrateLC.EquilibrateMenuStart;
            _equilibrateMenuItem.Command = EquilibrateLcCommand;
            _equilibrateMenuItem.Order = 2000;
            actionMenu.AddMenuItem(_equilibrateMenuItem);
        }

        private bool IsAcquisitionRunning()
        {
            return _equilibrateManager.IsAcquisitionRunning;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls harmless; each call after the first does
            // nothing.
            if (!_isDisposed)
            {
                _isDisposed = true;
                // Detaches every handler attached in the constructor so the manager and system
                // model no longer call into a disposed controller.
                _equilibrateManager.EquilibrateStart -= OnEquilibrateStart;
                _equilibrateManager.EquilibrateCompleted -= OnEquilibrateCompleted;
                _equilibrateManager.AcquisitionStatusChanged -= OnAcquisitionStatusChanged;
                _applicationController.SystemModel.ModelChanged -= OnModelChanged;
            }
        }
    }
}
