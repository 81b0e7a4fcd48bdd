using System;
using System.ComponentModel.Composition;
using System.Windows;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Services;
using BrimerelFisher.Xcalibur.Gateshead.Views;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.Gateshead.Controllers
{
    /// <summary>
    /// Shows the GH card page and joins it to the module through its JavaScript bridge
    /// </summary>
    [Export(typeof(IGhCardViewController))]
    internal class GhCardViewController : IGhCardViewController
    {
        private readonly IApplicationControllerBase _applicationController;
        private readonly IGhSequenceController _ghSequenceController;

        /// <summary>
        /// Raised when the page asks to start an application, with its id
        /// </summary>
        public event EventHandler<string> InvokeAppById;

        /// <summary>
        /// Initializes a new instance of the <see cref="GhCardViewController"/> class.
        /// </summary>
        [ImportingConstructor]
        public GhCardViewController(IApplicationControllerBase applicationController, IGhSequenceController ghSequenceController)
        {
            _applicationController = applicationController;
            _ghSequenceController = ghSequenceController;
        }

        /// <summary>
        /// Shows the GH card page in a modal, borderless window
        /// </summary>
        /// <returns>What the page asked to start, or null when it closed without asking</returns>
        public InvokeSpecification ShowGhCardView()
        {
            // Stays null unless the page asks for sequence or instrument setup before closing. If
            // it asks for both, the later request wins.
            InvokeSpecification invokeSpecification = null;
            var view = new GhCardView();
            var window = new Window { Content = view, WindowStyle = WindowStyle.None, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current?.MainWindow };
            var proxy = new GhCardExchangeProxy(view.browser);
            // Serialized on each request from the page, so it reflects the configuration at that
            // moment.
            proxy.SetGhCardConfiguration(() => JsonConvert.SerializeObject(_applicationController.SystemModel.GatesheadConfiguration));
            proxy.SetRecentUsedMethodList(_ghSequenceController.GetInstrumentMethodsUsedFromJson);
            proxy.SetStartSequenceSetup(invoke => invokeSpecification = invoke);
            proxy.SetStartInstrumentSetup(invoke => invokeSpecification = invoke);
            // Setting DialogResult on a window opened with ShowDialog closes it and ends the call
            // below.
            proxy.SetCloseWindow(dialogResult => window.DialogResult = dialogResult);
            proxy.InvokeAppById += (sender, id) => InvokeAppById?.Invoke(this, id);
            // Blocks until the window closes; the callbacks above run while it is open.
            window.ShowDialog();
            return invokeSpecification;
        }
    }
}
