/*
 * Holds the English texts for LC equilibration: titles, menu entries for starting, stopping and a
 * running acquisition, status messages, and error messages for start, stop, pause and validation
 * failures.
 */
namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The LC equilibration's text
    /// </summary>
    public static class EquilibrateLC
    {
        /// <summary>
        /// Public const strings are copied into every assembly that uses them, so changing a text
        /// here needs those assemblies rebuilt to take effect.
        /// </summary>
        public const string EquilibrateLCTitle = "Equilibrate LC";
        public const string EquilibrateConfirmationTitle = "Equilibration Running";
        public const string EquilibrateFileNotExist = "The selected method file does not exist.";
        public const string EquilibrateMenuStart = "Start LC Equilibration";
        public const string EquilibrateMenuStop = "Stop LC Equilibration";
        public const string EquilibrateMenuAcquisitionRunning = "LC Equilibration (acquisition running)";
        public const string EquilibrateLCStartedMessage = "LC equilibration started.";
        public const string EquilibrateLCCompleteMessage = "LC equilibration completed.";
        public const string EquilibrateLCStopMessage = "LC equilibration stopped.";
        public const string EquilibrateLCStartError = "LC equilibration could not be started.";
        public const string EquilibrateLCStopError = "LC equilibration could not be stopped.";
        public const string EquilibrateLCPauseError = "The acquisition could not be paused for the LC equilibration.";
        public const string EquilibrateLCValidationError = "The equilibration method is not valid.";
        public const string EquilibarteLCAcqValidationError = "LC equilibration cannot start while an acquisition is running or queued.";
    }
}
