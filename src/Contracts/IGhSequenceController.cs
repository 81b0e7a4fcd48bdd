using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// The controller for handling Gateshead Sequence operations.
    /// </summary>
    public interface IGhSequenceController
    {
        /// <summary>
        /// Gets a value indicating whether this instance contains full Gateshead configuration.
        /// </summary>
        bool IsFullGatesheadConfiguration { get; }

        /// <summary>
        /// Gets a value indicating whether this instance contains Gateshead MS only configuration.
        /// </summary>
        bool IsGhMsOnlyConfiguration { get; }

        /// <summary>
        /// Gets a value indicating whether this instance  the LC supports more than one instrument method.
        /// </summary>
        bool CanLcSupportTandemMode { get; }

        /// <summary>
        /// Gets the run mode.
        /// </summary>
        GhInfoCapability.GhRunMode RunMode { get; }

        /// <summary>
        /// Gets a value indicating whether LC run mode is tandem.
        /// </summary>
        bool IsLcModeTandem { get; }

        /// <summary>
        /// Get fail over mode
        /// </summary>
        GhInfoCapability.GhFailOverMode FailOverMode { get; }

        /// <summary>
        /// Gets a value indicating whether fail over mode enabled
        /// </summary>
        bool IsFailOverModeEnabled { get; }

        /// <summary>
        /// Sets the various capabilities associated with the SequenceData
        /// </summary>
        void SetSequenceCapabilities(IReadOnlyDictionary<CapabilityTypes, BaseCapability> capabilities);

        /// <summary>
        /// Set "LR, LR, LR" pattern for tandem mode.
        /// </summary>
        void SetLrLrPatternForTandem(IList<SequenceItemViewModel> items);

        /// <summary>
        /// Sets the card method information.
        /// </summary>
        void SetCardMethodInfo(Dictionary<string, string> methodInfo = null);

        /// <summary>
        /// Gets the method for card.
        /// </summary>
        string GetMethodForCard(string position);

        /// <summary>
        /// Gets the extra columns.
        /// </summary>
        string[] GetExtraColumns(ExtraColumnInfo[] columnInfo);

        /// <summary>
        /// Determines whether the specified sequence is a Gateshead sequence.
        /// </summary>
        bool IsGateheadSequence(ISequenceData sequence);

        /// <summary>
        /// Converts the non-Gh Sequence to Gh Sequence.
        /// </summary>
        void ConvertNonGhSequenceToGhSequence(ISequenceData sequence, bool isDualPumpSystem);

        /// <summary>
        /// Sets the gh card position column read only property.
        /// </summary>
        void SetGhCardPositionColumnReadOnlyProperty(SequenceExtensionInfo sequenceExtensionInfo, bool isReadOnly);

        /// <summary>
        /// Determines whether the specified sequence is a Tandem Gateshead sequence.
        /// </summary>
        bool IsTandemSequence(ISequenceData sequence);

        /// <summary>
        /// Converts the Tandem sequence to Single pump sequence.
        /// </summary>
        void ConvertTandemSequenceToSinglePumpSequence(ISequenceData sequence, bool isDualPumpSystem);

        /// <summary>
        /// Sets the gh card position.
        /// </summary>
        void SetGhCardPosition(IList<SequenceItemViewModel> items, bool isDualPump, string cardPosition = null);

        /// <summary>
        /// Sets the tandem mode instrument method.
        /// </summary>
        void SetTandemModeInstrumentMethod(ObservableBindingList<SequenceItemViewModel> items, string instrumentMethod);

        /// <summary>
        /// Sets the run mode.
        /// </summary>
        void SetRunMode(SequenceExtensionInfo sequenceExtensionInfo, IReadOnlyDictionary<CapabilityTypes, BaseCapability> capabilities, GhInfoCapability.GhRunMode runMode);

        /// <summary>
        /// Sets the fail over mode
        /// </summary>
        void SetFailOverMode(SequenceExtensionInfo sequenceExtensionInfo, bool failOverMode);

        /// <summary>
        /// Sets the instrument methods to empty.
        /// </summary>
        void SetInstrumentMethodEmpty(IList<SequenceItemViewModel> items);

        /// <summary>
        /// Constructs the card method information from sequence.
        /// </summary>
        void ConstructCardMethodInfoFromSequence(ISequenceData sequence, ObservableBindingList<SequenceItemViewModel> items);

        /// <summary>
        /// Adjust card position for "Basic type" sequence.
        /// </summary>
        void AdjustCardPositionForBasicTypeSequence(ISequenceData sequence);

        /// <summary>
        /// Gets the run mode from extension information.
        /// </summary>
        GhInfoCapability.GhRunMode GetRunModeFromExtensionInfo(SequenceExtensionInfo info);

        /// <summary>
        /// Gets the fail over mode from extension information
        /// </summary>
        bool GetFailOverModeFromExtensionInfo(SequenceExtensionInfo info);

        /// <summary>
        /// Updates instrument methods used to json
        /// </summary>
        void UpdateInstrumentMethodsUsedToJson(IList<string> instMethodsList);

        /// <summary>
        /// Gets the instrument methods used, as UpdateInstrumentMethodsUsedToJson keeps them
        /// </summary>
        string[] GetInstrumentMethodsUsedFromJson();
    }
}
