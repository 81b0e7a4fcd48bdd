namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The audit trail's records
    /// </summary>
    public static class AuditTrailStrings
    {
        /// <summary>
        /// A device's mode changed: {0} is the device's name, {1} the mode
        /// </summary>
        public const string ChangeDeviceMode = "Device {0} mode changed to {1}";
        public const string DeviceModeOn = "On";
        public const string LCEquilibrationStarted = "LC equilibration started";
        public const string LCEquilibrationStopped = "LC equilibration stopped";
        public const string LCEquilibrationComplete = "LC equilibration completed";
        public const string LCEquilibrationCompleteError = "LC equilibration completed with an error";
        public const string AnalysisStartEventName = "Analysis started";
    }
}
