// Stand-in for the Xcalibur host: its models that the module uses, and CommonCore's SampleInformation.
using System;
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using Brimerel.Xcalibur.Common.Models.GhCard;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Framework.Common;

namespace Brimerel.Xcalibur.Common.Models.GatesheadConfiguration
{
    /// <summary>
    /// The kinds of Gateshead configuration.
    /// </summary>
    public enum GhConfigurationType
    {
        /// <summary>No Gateshead configuration.</summary>
        None,

        /// <summary>The full Gateshead configuration.</summary>
        Full,

        /// <summary>Gateshead on the MS only.</summary>
        MSOnly,

        /// <summary>The LC options subset.</summary>
        LIQUID_CHROMATOGRAPHY_OPTIONS_SUBSET
    }

    /// <summary>
    /// The Gateshead configuration of the instruments.
    /// </summary>
    public class GatesheadConfigurationResponse
    {
        /// <summary>Gets or sets the kind of configuration.</summary>
        public GhConfigurationType GatesheadConfigurationType { get; set; }

        /// <summary>Gets a value indicating whether this is the full Gateshead configuration.</summary>
        public bool IsFullGatesheadConfiguration => GatesheadConfigurationType == GhConfigurationType.Full;

        /// <summary>Gets or sets a value indicating whether the LC supports tandem mode.</summary>
        public bool CanLcSupportTandemMode { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.GhCard
{
    /// <summary>
    /// The status of a GH card.
    /// </summary>
    public class GhCardStatus
    {
        /// <summary>Gets or sets a value indicating whether the card is inserted.</summary>
        public bool IsCardInserted { get; set; }
    }

    /// <summary>
    /// The validation of a method.
    /// </summary>
    public class MethodValidationResponse
    {
        /// <summary>Gets or sets a value indicating whether the method is valid.</summary>
        public bool IsValid { get; set; }

        /// <summary>Gets or sets the error's id.</summary>
        public int ErrorId { get; set; }

        /// <summary>Gets or sets the error's text.</summary>
        public string Error { get; set; }
    }

    /// <summary>
    /// The validation of the default instrument methods.
    /// </summary>
    public class DefaultMethodValidationResponse : MethodValidationResponse
    {
    }

    /// <summary>
    /// The validation of an equilibration method's LC and MS parts.
    /// </summary>
    public class GhMethodValidationResponse
    {
        /// <summary>Gets or sets the LC part's validation.</summary>
        public MethodValidationResponse LcMethodValidationResponse { get; set; }

        /// <summary>Gets or sets the MS part's validation.</summary>
        public MethodValidationResponse MsMethodValidationResponse { get; set; }
    }

    /// <summary>
    /// The kinds of equilibration request.
    /// </summary>
    public enum EquilibrateRequestType
    {
        /// <summary>Go to the conditioning composition.</summary>
        GoToConditioningComposition,

        /// <summary>Go to the stop composition.</summary>
        GoToStopComposition
    }
}

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>A card was inserted or removed.</summary>
    public class GhCardInsertedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the card's id.</summary>
        public string CardId { get; set; }

        /// <summary>Gets or sets the card's status.</summary>
        public GhCardStatus Status { get; set; }
    }

    /// <summary>A card's optimization completed.</summary>
    public class GhCardOptimizeCompletedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the card's id.</summary>
        public string CardId { get; set; }
    }

    /// <summary>A card's optimization status changed.</summary>
    public class GhCardOptimizationStatusEventArgs : EventArgs
    {
        /// <summary>Gets or sets the card's id.</summary>
        public string CardId { get; set; }
    }

    /// <summary>A card failed.</summary>
    public class GhCardFailureEventArgs : EventArgs
    {
        /// <summary>Gets or sets the card's id.</summary>
        public string CardId { get; set; }
    }

    /// <summary>A GH device source changed.</summary>
    public class GhDeviceSourceChangedEventArgs : EventArgs
    {
    }

    /// <summary>A GH device source was detected.</summary>
    public class GhDeviceSourceDetectedEventArgs : EventArgs
    {
    }

    /// <summary>An equilibration request completed.</summary>
    public class GhEquilibrateRequestCompletedEventArgs : EventArgs
    {
        /// <summary>Gets or sets a value indicating whether the request completed without error.</summary>
        public bool Completed { get; set; }

        /// <summary>Gets or sets the kind of request.</summary>
        public EquilibrateRequestType RequestType { get; set; }

        /// <summary>Gets or sets the error's id.</summary>
        public int ErrorId { get; set; }

        /// <summary>Gets or sets the error's text.</summary>
        public string Error { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants
{
    /// <summary>The status of a device.</summary>
    public enum DeviceStatusEnum
    {
        /// <summary>Not ready.</summary>
        NotReady,

        /// <summary>Ready.</summary>
        Ready,

        /// <summary>Stopping.</summary>
        Stopping,

        /// <summary>Stopped.</summary>
        Stopped
    }

    /// <summary>The operating mode of a device.</summary>
    public enum DeviceOperatingModeEnum
    {
        /// <summary>Off.</summary>
        Off,

        /// <summary>On.</summary>
        On
    }
}

namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Models
{
    /// <summary>The status of a device.</summary>
    public class DeviceDetailStatus
    {
        /// <summary>Gets or sets the device's name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the device's status.</summary>
        public Constants.DeviceStatusEnum DeviceStatus { get; set; }
    }

    /// <summary>The status of the acquisition.</summary>
    public class AcquisitionStatus
    {
        /// <summary>Gets or sets a value indicating whether an acquisition is running.</summary>
        public bool IsBusy { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Events
{
    /// <summary>A device's status changed.</summary>
    public class DeviceStatusChangedEventArgs : EventArgs
    {
    }

    /// <summary>The acquisition's state changed.</summary>
    public class AcquisitionStateChangedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the acquisition's status.</summary>
        public AcquisitionStatus Status { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>The capabilities of a sequence.</summary>
    public class SequenceExtensionInfo
    {
        /// <summary>Gets the capabilities by type.</summary>
        public Dictionary<CapabilityTypes, BaseCapability> Capabilities { get; } = new Dictionary<CapabilityTypes, BaseCapability>();
    }

    /// <summary>The capability data of a sample.</summary>
    public class SampleExtensionInfo
    {
        /// <summary>Gets or sets the data of each capability, by name.</summary>
        public Dictionary<CapabilityTypes, Dictionary<string, object>> CapabilityData { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>The types of capability.</summary>
    [Flags]
    public enum CapabilityTypes
    {
        /// <summary>No capability.</summary>
        None = 0,

        /// <summary>Extra columns.</summary>
        ExtraColumns = 1,

        /// <summary>Gateshead information.</summary>
        GhInfo = 2
    }

    /// <summary>The base of capabilities.</summary>
    public abstract class BaseCapability
    {
    }

    /// <summary>The extra columns of a sequence.</summary>
    public class ExtraColumnsCapability : BaseCapability
    {
        /// <summary>Gets the columns by name.</summary>
        public Dictionary<string, ExtraColumnInfo> ExtraColumns { get; } = new Dictionary<string, ExtraColumnInfo>();
    }

    /// <summary>The Gateshead information of a sequence.</summary>
    public class GhInfoCapability : BaseCapability
    {
        /// <summary>The run modes.</summary>
        public enum GhRunMode
        {
            /// <summary>One card runs.</summary>
            Single,

            /// <summary>Both cards run in turn.</summary>
            Tandem,

            /// <summary>MS only.</summary>
            MSOnly
        }

        /// <summary>The fail over modes.</summary>
        public enum GhFailOverMode
        {
            /// <summary>Disabled.</summary>
            Disable,

            /// <summary>Enabled.</summary>
            Enable
        }

        /// <summary>Gets or sets the run mode.</summary>
        public GhRunMode RunMode { get; set; }

        /// <summary>Gets or sets the fail over mode.</summary>
        public GhFailOverMode FailOverMode { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data
{
    /// <summary>An extra column of a sequence.</summary>
    public class ExtraColumnInfo
    {
        /// <summary>Gets or sets the column's name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets a value indicating whether the column is read only.</summary>
        public bool ReadOnly { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Extensions
{
    /// <summary>
    /// Reads and writes the extension information of sequences and samples.
    /// </summary>
    public static class ExtensionInfoExtensions
    {
        /// <summary>Gets a sequence's extension information.</summary>
        public static SequenceExtensionInfo GetExtensionInfo(this SequenceInfo info) => info.ExtensionData as SequenceExtensionInfo;

        /// <summary>Sets a sequence's extension information.</summary>
        public static void SetExtensionInfo(this SequenceInfo info, SequenceExtensionInfo extensionInfo) => info.ExtensionData = extensionInfo;

        /// <summary>Gets a sample's extension information.</summary>
        public static SampleExtensionInfo GetExtensionInfo(this SampleInformation sample) => sample.ExtensionData as SampleExtensionInfo;

        /// <summary>Sets a sample's extension information.</summary>
        public static void SetExtensionInfo(this SampleInformation sample, SampleExtensionInfo extensionInfo) => sample.ExtensionData = extensionInfo;
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>A sample of a sequence.</summary>
    public class SampleInformation
    {
        /// <summary>Gets or sets the sample's extension data.</summary>
        public object ExtensionData { get; set; }
    }

    /// <summary>The header of a sequence.</summary>
    public class SequenceInfo
    {
        /// <summary>Gets or sets the sequence's extension data.</summary>
        public object ExtensionData { get; set; }
    }
}

namespace BrimerelFisher.Xcalibur.Sequence.Data
{
    /// <summary>A sequence.</summary>
    public interface ISequenceData
    {
        /// <summary>Gets the sequence's header.</summary>
        SequenceInfo Info { get; }

        /// <summary>Gets the sequence's samples.</summary>
        IList<SampleInformation> Samples { get; }
    }

    /// <summary>A sequence that the sequence editor hands to the module.</summary>
    public class SequenceData : ISequenceData
    {
        /// <inheritdoc />
        public SequenceInfo Info { get; } = new SequenceInfo();

        /// <inheritdoc />
        public IList<SampleInformation> Samples { get; } = new List<SampleInformation>();
    }
}

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>A row of the sequence editor.</summary>
    public class SequenceItemViewModel
    {
        /// <summary>Gets or sets the extra columns' values by name.</summary>
        public ObservableDictionary<string, object> ExtraColumnData { get; set; }

        /// <summary>Gets or sets the instrument method.</summary>
        public string InstMeth { get; set; }
    }
}
