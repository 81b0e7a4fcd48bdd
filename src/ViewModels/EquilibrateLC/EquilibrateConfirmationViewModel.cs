/*
 * Confirmation dialog model offering wait or stop choices. OK is enabled only once one is chosen;
 * a wait choice is copied to the shared equilibrate manager before the dialog closes with a true
 * result.
 */
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC
{
   [Export(typeof(EquilibrateConfirmationViewModel))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public class EquilibrateConfirmationViewModel : ViewModelBase, IWindowViewModel
   {
      private readonly IEquilibrateManager _equilibrateManager;

      [ImportingConstructor]
      public EquilibrateConfirmationViewModel(IEquilibrateManager equilibrateManager, EquilibrateLcViewModel equilibrateLcViewModel)
      {
         OkCommand = new RelayCommand(OkMethodCommandExecute, CanOkMethodCommandExecute);

         _equilibrateManager = equilibrateManager;
      }

      private bool CanOkMethodCommandExecute()
      {
         // The two flags are set from the view, and OK stays disabled until at least one is true.
         return StopRequested || WaitRequested;
      }

      public ICommand OkCommand { get; }

      public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

      public bool WaitRequested { get; set; }
      public bool StopRequested { get; set; }

      private void OkMethodCommandExecute()
      {
         if (WaitRequested)
         {
            // Only the wait choice is pushed to the manager. A stop choice just closes the dialog,
            // leaving the caller to read StopRequested.
            _equilibrateManager.WaitingRequested = WaitRequested;
         }
		
         // The dialog result is true for both choices, so callers tell them apart by the flags.
         RaiseCloseDialogRequested(true);
	  }

      public bool IsCloseAllowed => true;
      public string Title => BrimerelFisher.Xcalibur.Localization.EquilibrateLC.EquilibrateConfirmationTitle;

	   private void RaiseCloseDialogRequested(bool dialogResult)
      {
         CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
      }

   }
}
