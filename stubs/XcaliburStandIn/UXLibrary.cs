// Stand-in for the Xcalibur host: its UX library types that the module uses.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace BrimerelFisher.UXLibrary.Common
{
    /// <summary>
    /// The base of view models.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets a property's field and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>
    /// A command that runs an action.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        /// <inheritdoc />
        public void Execute(object parameter) => _execute();
    }
}

namespace BrimerelFisher.UXLibrary.Common.Services
{
    /// <summary>
    /// The view model of a window.
    /// </summary>
    public interface IWindowViewModel
    {
        /// <summary>Raised when the view model asks to close its window.</summary>
        event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        /// <summary>Gets a value indicating whether the window may be closed.</summary>
        bool IsCloseAllowed { get; }

        /// <summary>Gets the window's title.</summary>
        string Title { get; }
    }

    /// <summary>
    /// A request to close a window.
    /// </summary>
    public class CloseWindowRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseWindowRequestedEventArgs"/> class.
        /// </summary>
        public CloseWindowRequestedEventArgs(bool dialogResult)
        {
            DialogResult = dialogResult;
        }

        /// <summary>Gets the window's dialog result.</summary>
        public bool DialogResult { get; }
    }

    /// <summary>
    /// Shows message boxes.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>Shows a message box.</summary>
        void Show(string message, string caption, MessageBoxButton button, MessageBoxImage image);
    }

    /// <summary>
    /// Shows the file system's dialogs.
    /// </summary>
    public interface IFileSystemDialogService
    {
        /// <summary>Shows a file open dialog and returns the files chosen.</summary>
        string[] ShowFileOpenDialog(object owner, FileOpenDialogOptions options);
    }

    /// <summary>
    /// The options of a file open dialog.
    /// </summary>
    public class FileOpenDialogOptions
    {
        /// <summary>Gets or sets the folder shown first.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>Gets or sets the default extension.</summary>
        public string DefaultExtension { get; set; }

        /// <summary>Gets or sets the filter.</summary>
        public string Filter { get; set; }

        /// <summary>Gets or sets the title.</summary>
        public string Title { get; set; }
    }
}

namespace BrimerelFisher.UXLibrary.Common.Logging
{
    /// <summary>
    /// Writes the log.
    /// </summary>
    public interface ILogger
    {
        /// <summary>Writes a message of a category.</summary>
        void Log(string message, string category);
    }

    /// <summary>
    /// Extensions of <see cref="ILogger"/>.
    /// </summary>
    public static class LoggerFacadeExtensions
    {
        private const string Error = "Error";

        /// <summary>Logs an error.</summary>
        public static void LogError(this ILogger logger, string message) => logger.Log(message, Error);

        /// <summary>Logs an error with its detail.</summary>
        public static void LogError(this ILogger logger, string message, string detail) => logger.Log($"{message}: {detail}", Error);

        /// <summary>Logs an exception.</summary>
        public static void LogError(this ILogger logger, Exception exception) => logger.Log(exception.ToString(), Error);
    }
}
