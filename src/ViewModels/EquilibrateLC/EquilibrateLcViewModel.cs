/*
 * Dialog model for choosing an instrument method before LC equilibration. The browse command opens
 * a .meth file picker, checks that the chosen file exists, and stores its path without the
 * extension. Equilibrate is enabled only when a method is stored, and closes the dialog with true;
 * Cancel closes it with false.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Extensions;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC
{
   [Export(typeof(EquilibrateLcViewModel))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public class EquilibrateLcViewModel : ViewModelBase, IWindowViewModel
   {
      /// <summary>
      /// Initial folder for the picker when no method has been chosen yet.
      /// </summary>
      private const string MethodsFolders = @"C:\Xcalibur\Methods";
      private readonly IFileSystemDialogService _fileDialogService;
      private readonly IMessageBoxService _messageBoxService;
      private string _methodFileName;

      [ImportingConstructor]
      public EquilibrateLcViewModel(IFileSystemDialogService fileSystemDialogService,
         IEquilibrateManager equilibrateManager,
         IMessageBoxService messageBoxService)
      {
         _fileDialogService = fileSystemDialogService;
         _messageBoxService = messageBoxService;

         BrowseMethodCommand = new RelayCommand(BrowseMethodCommandExecute);

         CancelCommand = new RelayCommand(() =>
         {
            RaiseCloseDialogRequested(false);
         });
         // The command's CanExecute reads MethodFileName, so a cleared name disables Equilibrate.
         EquilibrateLcCommand = new RelayCommand(SetEquilibrateLcCommandExecute, CanEquilibrateLcCommandExecute);
      }

      private bool CanEquilibrateLcCommandExecute()
      {
         return !string.IsNullOrEmpty(MethodFileName);
      }

      private void SetEquilibrateLcCommandExecute()
      {
         RaiseCloseDialogRequested(true);
      }

      public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

      public string MethodFileName
      {
         get
         {
            return _methodFileName;
         }
         set
         {
            // SetProperty updates the field and raises change notification for bindings.
            SetProperty(ref _methodFileName, value);
         }
      }

      public bool IsCloseAllowed => true;
      public string Title => BrimerelFisher.Xcalibur.Localization.EquilibrateLC.EquilibrateLCTitle;
      public ICommand BrowseMethodCommand { get; }
      public ICommand EquilibrateLcCommand { get; }
      public ICommand CancelCommand { get; }

      private void BrowseMethodCommandExecute()
      {
         var fileOpenDialogOptions = new FileOpenDialogOptions
         {
            InitialDirectory = MethodsFolders,
            DefaultExtension = "*.meth",
            Filter = "method file (.meth)|*.meth",
            Title = "Select instrument method"
         };

         if (!string.IsNullOrEmpty(MethodFileName))
         {
            // Reopens the picker in the folder of the previous choice; GetDirectoryName still
            // works on the stored path even though its extension is stripped.
            fileOpenDialogOptions.InitialDirectory = Path.GetDirectoryName(MethodFileName);
         }

         var result = _fileDialogService.ShowFileOpenDialog(null, fileOpenDialogOptions);

         // A zero-length result means nothing was picked, and the stored name is kept unchanged.
         if (result.Length != 0)
         {
            var path = result.FirstOrDefault();
            if (!File.Exists(path))
            {
               _messageBoxService.Show(
                  BrimerelFisher.Xcalibur.Localization.EquilibrateLC.EquilibrateFileNotExist,
                  AppStrings.ApplicationTitle,
                  MessageBoxButton.OK,
                  MessageBoxImage.Warning);

               // Clearing the name disables the Equilibrate command.
               MethodFileName = string.Empty;
               return;
            }

            // For example, "C:\Xcalibur\Methods\Gradient.meth" is stored as
            // "C:\Xcalibur\Methods\Gradient".
            MethodFileName = result.FirstOrDefault().ToFullFilePathWithoutExtensions();
         }
      }

      private void RaiseCloseDialogRequested(bool dialogResult)
      {
         CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
      }
   }
}
