using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using Brimerel.Xcalibur.Common.Models.Extensions;
using Brimerel.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Framework.Common;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.Gateshead.Controllers
{
    /// <summary>
    /// The controller for handling Gateshead Sequence operations.
    /// </summary>
    /// <seealso cref="BrimerelFisher.Xcalibur.Gateshead.Contracts.IGhSequenceController" />
    [Export(typeof(IGhSequenceController))]
    internal class GhSequenceController : IGhSequenceController
    {
        #region private fields

        private const string FolderProgramDataGHPath = "Brimerel/Xcalibur/GH";
        private const string RecentUsedMethodFileJson = "recentUsedMethodsPath.json";
        private readonly IExperimentManager _experimentManager;
        private readonly ICapabilityManager _capabilityManager;
        private IApplicationControllerBase _applicationController;
        private IReadOnlyDictionary<CapabilityTypes, BaseCapability> _capabilities;
        /// <summary>
        /// Null until the application has initialized. Until then the configuration properties
        /// below all return false.
        /// </summary>
        private GatesheadConfigurationResponse _gatesheadConfiguration;
        private Dictionary<string, string> _cardMethodInfo;
        /// <summary>
        /// The file lives under the machine-wide application data folder, so every user of the
        /// machine shares one list.
        /// </summary>
        private static string RecentUsedMethodFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FolderProgramDataGHPath, RecentUsedMethodFileJson);
        #endregion private fields

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GhSequenceController"/> class.
        /// </summary>
        /// <param name="experimentManager">The experiment manager.</param>
        /// <param name="capabilityManager">The capability manager.</param>
        /// <param name="applicationController">The application controller.</param>
        [ImportingConstructor]
        public GhSequenceController(IExperimentManager experimentManager, ICapabilityManager capabilityManager, IApplicationControllerBase applicationController)
        {
            _experimentManager = experimentManager;
            _capabilityManager = capabilityManager;
            _applicationController = applicationController;
            //Get GatesheadInfo after application initialized.
            _applicationController.ApplicationInitialized += ApplicationInitialized;
        }

        #endregion constructor

        #region public properties

        /// <summary>
        /// Gets a value indicating whether this instance contains full Gateshead configuration.
        /// </summary>
        public bool IsFullGatesheadConfiguration => _gatesheadConfiguration != null && _gatesheadConfiguration.IsFullGatesheadConfiguration;

        /// <summary>
        /// Gets a value indicating whether this instance contains Gateshead MS only configuration.
        /// </summary>
        public bool IsGhMsOnlyConfiguration => _gatesheadConfiguration != null && _gatesheadConfiguration.GatesheadConfigurationType == GhConfigurationType.MSOnly;

        /// <summary>
        /// Gets a value indicating whether this instance  the LC supports more than one instrument method.
        /// </summary>
        public bool CanLcSupportTandemMode => _gatesheadConfiguration != null && _gatesheadConfiguration.CanLcSupportTandemMode;

        /// <summary>
        /// Sets the various capabilities associated with the SequenceData
        /// </summary>
        /// <param name="capabilities">The capabilities.</param>
        public void SetSequenceCapabilities(IReadOnlyDictionary<CapabilityTypes, BaseCapability> capabilities)
        {
            _capabilities = capabilities;

            // A null dictionary, or one without GhInfo, leaves RunMode and FailOverMode unchanged.
            if (_capabilities != null && _capabilities.ContainsKey(CapabilityTypes.GhInfo))
            {
                RunMode = ((GhInfoCapability)_capabilities[CapabilityTypes.GhInfo]).RunMode;
                // Must follow the RunMode assignment because IsLcModeTandem reads RunMode.
                // Fail-over survives only in Tandem; otherwise it is forced to Disable and written
                // back so the capability agrees.
                FailOverMode = IsLcModeTandem ? ((GhInfoCapability)_capabilities[CapabilityTypes.GhInfo]).FailOverMode : GhInfoCapability.GhFailOverMode.Disable;
                ((GhInfoCapability)_capabilities[CapabilityTypes.GhInfo]).FailOverMode = FailOverMode;
            }
        }

        /// <summary>
        /// Gets the run mode.
        /// </summary>
        public GhInfoCapability.GhRunMode RunMode { get; private set; }

        /// <summary>
        /// Gets a value indicating whether LC run mode is tandem.
        /// </summary>
        public bool IsLcModeTandem => RunMode == GhInfoCapability.GhRunMode.Tandem;

        /// <summary>
        /// Get fail over mode
        /// </summary>
        public GhInfoCapability.GhFailOverMode FailOverMode { get; private set; }

        /// <summary>
        /// Gets a value indicating whether fail over mode enabled
        /// </summary>
        public bool IsFailOverModeEnabled => FailOverMode == GhInfoCapability.GhFailOverMode.Enable;

        /// <summary>
        /// Set "LR, LR, LR" pattern for tandem mode.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SetLrLrPatternForTandem(IList<SequenceItemViewModel> items)
        {
            // This method assumes that it will be applied to either -
            //    a) empty items
            //    b) items for which tandem card pattern is already applied for example,
            //        after every uploading process, GhCardPosition will assigned with tandem card pattern in "SetGhCardPosition".
            // Therefore this loop-logic works for "Case 1" and/or "Case 2", only if the "Case 2" follows "Case 1"(as described above)

            if (!IsLcModeTandem)
            {
                // Positions are left as they are outside Tandem mode.
                return;
            }

            // Each value depends only on its index, so processing order does not matter: 0 is
            // Left, 1 is Right, 2 is Left, and so on. Every item's ExtraColumnData must already
            // exist.
            Parallel.For(0, items.Count, index =>
            {
                items[index].ExtraColumnData["GhCardPosition"] = index % 2 == 0 ? "Left" : "Right";
            });
        }

        /// <summary>
        /// Sets the card method information.
        /// </summary>
        /// <param name="methodInfo">The method information.</param>
        public void SetCardMethodInfo(Dictionary<string, string> methodInfo = null)
        {
            this._cardMethodInfo = methodInfo;
        }

        /// <summary>
        /// Gets the method for card.
        /// </summary>
        /// <param name="position">The position.</param>
        public string GetMethodForCard(string position)
        {
            // Returns an empty string for a null or empty position, a missing or empty map, or an
            // unknown position.
            if (string.IsNullOrEmpty(position) || _cardMethodInfo == null || !_cardMethodInfo.Any())
            {
                return string.Empty;
            }

            var method = string.Empty;

            if (_cardMethodInfo.ContainsKey(position))
            {
                method = _cardMethodInfo[position];
            }

            return method;
        }

        /// <summary>
        /// Gets the extra columns.
        /// </summary>
        /// <param name="columnInfo">The column information.</param>
        public string[] GetExtraColumns(ExtraColumnInfo[] columnInfo)
        {
            if (columnInfo == null || !columnInfo.Any())
            {
                // Null or empty input gives null, not an empty array.
                return null;
            }

            // Names keep the input order, and duplicates are kept.
            return columnInfo.Select((info) => info.Name).ToArray();
        }

        /// <summary>
        /// Determines whether the specified sequence is a Gateshead sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <exception cref="System.ArgumentNullException">sequence</exception>
        public bool IsGateheadSequence(ISequenceData sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException(nameof(sequence));
            }

            SequenceExtensionInfo extensionInfo = sequence.Info.GetExtensionInfo();

            if ((extensionInfo != null) && (extensionInfo.Capabilities.ContainsKey(CapabilityTypes.GhInfo)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the non-Gh Sequence to Gh Sequence.
        /// </summary>
        /// <param name="sequence">The sequence</param>
        /// <exception cref="System.ArgumentException">Expect a non-Gateshead Sequence - sequence</exception>
        /// <exception cref="System.InvalidOperationException">CreateSequenceExtensionInfo returns null</exception>
        /// <exception cref="ArgumentException">Expect a non-Gateshead sequence</exception>
        /// <exception cref="InvalidOperationException">CreateSequenceExtensionInfo returns null</exception>
        public void ConvertNonGhSequenceToGhSequence(ISequenceData sequence, bool isDualPumpSystem)
        {
            // A null sequence throws ArgumentNullException from IsGateheadSequence before this
            // check.
            if (IsGateheadSequence(sequence))
            {
                throw new ArgumentException("Expect a non-Gateshead sequence", "sequence");
            }

            // Both capabilities are requested because the GhInfo casts below and
            // SetGhCardPositionColumnReadOnlyProperty each rely on one of them being present.
            SequenceExtensionInfo info = this._experimentManager.CreateSequenceExtensionInfo(CapabilityTypes.ExtraColumns | CapabilityTypes.GhInfo);

            if (info == null)
            {
                throw new InvalidOperationException("CreateSequenceExtensionInfo returns null");
            }

            // In Tandem mode, both of the Samples have InstrumentMethod.
            // In Single mode, only one of the Samples(The left one) has InstrumentMethod.
            if (IsFullGatesheadConfiguration)
            {
                ((GhInfoCapability)info.Capabilities[CapabilityTypes.GhInfo]).RunMode = GhInfoCapability.GhRunMode.Single;
                // Kept in step with the capability so the controller and the new sequence agree. A
                // configuration that is neither full nor MSOnly leaves both run modes as they
                // were.
                this.RunMode = GhInfoCapability.GhRunMode.Single;

                // For Dual Source, the column "GhCardPosition" is always hidden
                // when system has Dual Pump and LC card supports Tandem Mode.
                // For Mixed and Low-Flow Source, the column "GhCardPosition" is always hidden
                if (!isDualPumpSystem)
                {
                    // before creating sequence, set the GhCardPosition name column visible as it is hidden by default
                    this.SetGhCardPositionColumnReadOnlyProperty(info, true);
                }
            }
            else if (this._gatesheadConfiguration.GatesheadConfigurationType == GhConfigurationType.MSOnly)
            {
                ((GhInfoCapability)info.Capabilities[CapabilityTypes.GhInfo]).RunMode = GhInfoCapability.GhRunMode.MSOnly;
                this.RunMode = GhInfoCapability.GhRunMode.MSOnly;
            }

            //Add extension info to sequence
            sequence.Info.SetExtensionInfo(info);

            // Every sample gets fresh defaults on the Right card whatever isDualPumpSystem is,
            // replacing any extension info it had.
            foreach (SampleInformation sampleInformation in sequence.Samples)
            {
                var sampleExtensionInfo = new SampleExtensionInfo();
                // The keys come from the info just set, so the GhInfo entry indexed below exists.
                var capabilityData = _capabilityManager.CreateCapabilityDataDefaults(sequence.Info.GetExtensionInfo()?.Capabilities.Keys);
                capabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] = "Right";
                sampleExtensionInfo.CapabilityData = capabilityData;
                sampleInformation.SetExtensionInfo(sampleExtensionInfo);
            }
        }

        /// <summary>
        /// Sets the gh card position column read only property.
        /// </summary>
        /// <param name="sequenceExtensionInfo">The sequence extension information.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <exception cref="InvalidOperationException">GhCardPosition could not be found in any of the ExtraColumns keys</exception>
        public void SetGhCardPositionColumnReadOnlyProperty(SequenceExtensionInfo sequenceExtensionInfo, bool isReadOnly)
        {
            // Requires an ExtraColumns capability of this type, or the indexer or the cast throws.
            var ec = (ExtraColumnsCapability)sequenceExtensionInfo.Capabilities[CapabilityTypes.ExtraColumns];

            string key;
            try
            {
                // Matches keys that merely contain "GhCardPosition". No match and more than one
                // match both make Single throw, and the exception is rethrown with the original
                // kept as the inner exception.
                key = ec.ExtraColumns.Keys.Single((string columnKey) => columnKey.Contains("GhCardPosition"));
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException(
                    "GhCardPosition could not be found in any of the ExtraColumns keys",
                    e);
            }

            ec.ExtraColumns[key].ReadOnly = isReadOnly;
        }

        /// <summary>
        /// Determines whether the specified sequence is a Tandem Gateshead sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <exception cref="System.ArgumentNullException">sequence</exception>
        ///   <exception cref="ArgumentException">Expect a Gateshead sequence</exception>
        public bool IsTandemSequence(ISequenceData sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException(nameof(sequence));
            }

            var extensionInfo = sequence.Info.GetExtensionInfo();

            // Unlike IsGateheadSequence, a sequence without GhInfo is an error here, not false.
            if (extensionInfo == null || !extensionInfo.Capabilities.ContainsKey(CapabilityTypes.GhInfo))
            {
                throw new ArgumentException("Expect a Gateshead sequence", "sequence");
            }

            if (((GhInfoCapability)extensionInfo.Capabilities[CapabilityTypes.GhInfo]).RunMode == GhInfoCapability.GhRunMode.Tandem)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the Tandem sequence to Single pump sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <exception cref="ArgumentException">Expect a Tandem Mode Gateshead sequence</exception>
        public void ConvertTandemSequenceToSinglePumpSequence(ISequenceData sequence, bool isDualPumpSystem)
        {
            // Null, non-Gateshead and non-Tandem sequences all throw; a null sequence throws
            // ArgumentNullException.
            if (!IsTandemSequence(sequence))
            {
                throw new ArgumentException("Expect a Tandem Mode Gateshead sequence", "sequence");
            }

            var extensionInfo = sequence.Info.GetExtensionInfo();

            ((GhInfoCapability)extensionInfo.Capabilities[CapabilityTypes.GhInfo]).RunMode = GhInfoCapability.GhRunMode.Single;
            this.RunMode = GhInfoCapability.GhRunMode.Single;

            // For Dual Source, the column "GhCardPosition" is always shown to user
            // when changing the run mode from Tandem to Single,
            // the new value has to be applied. i.e. right.
            if (!isDualPumpSystem)
            {
                // At present, the column "GhCardPosition" is always shown
                // when LC has tandem support.
                SetGhCardPositionColumnReadOnlyProperty(extensionInfo, true);
            }

            //Add extension info to sequence
            sequence.Info.SetExtensionInfo(extensionInfo);
            foreach (SampleInformation sample in sequence.Samples)
            {
                var sampleExtensionInfo = sample.GetExtensionInfo();
                // Edits each sample's existing extension info, which must already carry GhInfo
                // data. Every sample moves to Right.
                sampleExtensionInfo.CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] = "Right";
                sample.SetExtensionInfo(sampleExtensionInfo);
            }
        }

        /// <summary>
        /// Sets the gh card position.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="isDualPump">Whether is dual pump system.</param>
        /// <param name="cardPosition">The card position to set. If null, Left is used for a dual pump system
        /// and Right otherwise.</param>
        public void SetGhCardPosition(IList<SequenceItemViewModel> items, bool isDualPump, string cardPosition = null)
        {
            // An explicit position wins. Otherwise the default is Left for a dual pump and Right
            // if not. Tandem ignores this value and alternates instead.
            var cardPositionValue = cardPosition ?? (isDualPump ? "Left" : "Right");

            // Runs sequentially before either branch so that both can write the GhCardPosition
            // entry.
            foreach (var item in items)
            {
                if (item.ExtraColumnData == null)
                {
                    item.ExtraColumnData = new ObservableDictionary<string, object>();
                }
            }

            // Any other run mode goes to the tandem pattern, which itself writes nothing unless
            // the mode is Tandem. So only Single, MSOnly and Tandem assign positions.
            if (RunMode == GhInfoCapability.GhRunMode.Single || RunMode == GhInfoCapability.GhRunMode.MSOnly)
            {
                Parallel.ForEach(items, (item) => { item.ExtraColumnData["GhCardPosition"] = cardPositionValue; });
            }
            else
            {
                // Tandem column pattern only followed when LC has tandem support.
                SetLrLrPatternForTandem(items);
            }
        }

        /// <summary>
        /// Sets the tandem mode instrument method.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="instrumentMethod">The instrument method.</param>
        public void SetTandemModeInstrumentMethod(ObservableBindingList<SequenceItemViewModel> items, string instrumentMethod)
        {
            if (items == null || !items.Any() || string.IsNullOrEmpty(instrumentMethod))
            {
                return;
            }

            foreach (var item in items)
            {
                // Replace removes every ".meth", not just a trailing one: "run.meth" becomes "run"
                // and "x.methods" becomes "xs".
                item.InstMeth = instrumentMethod.Replace(".meth", string.Empty);
            }
        }

        /// <summary>
        /// Sets the run mode.
        /// </summary>
        /// <param name="sequenceExtensionInfo">The sequence extension information.</param>
        /// <param name="capabilities">The capabilities.</param>
        /// <param name="runMode">The run mode.</param>
        public void SetRunMode(SequenceExtensionInfo sequenceExtensionInfo, IReadOnlyDictionary<CapabilityTypes, BaseCapability> capabilities, GhInfoCapability.GhRunMode runMode)
        {
            if (sequenceExtensionInfo == null || capabilities == null || !capabilities.ContainsKey(CapabilityTypes.GhInfo))
            {
                return;
            }

            var ghInfo = capabilities[CapabilityTypes.GhInfo] as GhInfoCapability;
            // RunMode is set first because IsLcModeTandem reads it. Outside Tandem fail-over is
            // forced off; in Tandem the current FailOverMode is kept.
            RunMode = runMode;
            if (!IsLcModeTandem)
            {
                FailOverMode = GhInfoCapability.GhFailOverMode.Disable;
            }

            if (ghInfo != null)
            {
                ghInfo.RunMode = RunMode;
                ghInfo.FailOverMode = FailOverMode;
            }

            // Recomputes RunMode and FailOverMode from the capability just updated, then copies
            // them onto the sequence's own GhInfo, which must be present.
            SetSequenceCapabilities(capabilities);
            ((GhInfoCapability)sequenceExtensionInfo.Capabilities[CapabilityTypes.GhInfo]).FailOverMode = FailOverMode;
            ((GhInfoCapability)sequenceExtensionInfo.Capabilities[CapabilityTypes.GhInfo]).RunMode = runMode;
        }

        /// <summary>
        /// Sets the fail over mode
        /// </summary>
        /// <param name="sequenceExtensionInfo">The sequence extension info</param>
        /// <param name="failOverMode">Fail over mode enabled or not</param>
        public void SetFailOverMode(SequenceExtensionInfo sequenceExtensionInfo, bool failOverMode)
        {
            if (sequenceExtensionInfo == null)
            {
                return;
            }

            // Sets the mode as asked whatever the run mode. Only SetRunMode and
            // SetSequenceCapabilities force Disable outside Tandem.
            this.FailOverMode = failOverMode ? GhInfoCapability.GhFailOverMode.Enable : GhInfoCapability.GhFailOverMode.Disable;
            ((GhInfoCapability)sequenceExtensionInfo.Capabilities[CapabilityTypes.GhInfo]).FailOverMode = this.FailOverMode;
        }

        /// <summary>
        /// Sets the instrument methods to empty.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SetInstrumentMethodEmpty(IList<SequenceItemViewModel> items)
        {
            // The list must not be null.
            foreach (SequenceItemViewModel item in items)
            {
                item.InstMeth = string.Empty;
            }
        }

        /// <summary>
        /// Constructs the card method information from sequence.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="items">The items.</param>
        public void ConstructCardMethodInfoFromSequence(ISequenceData sequence, ObservableBindingList<SequenceItemViewModel> items)
        {
            if (sequence == null || items == null || !items.Any())
            {
                // Null or empty input clears the map, so GetMethodForCard returns an empty string.
                _cardMethodInfo = null;
                return;
            }
            _cardMethodInfo = new Dictionary<string, string>();

            if (IsLcModeTandem)
            {
                if (string.IsNullOrEmpty(items[0].InstMeth))
                {
                    // An empty first method leaves the map empty rather than null, so
                    // GetMethodForCard returns an empty string for both positions.
                    return;
                }
                // Puts back the extension that SetTandemModeInstrumentMethod strips, so "run"
                // becomes "run.meth". In Tandem both cards share the first item's method.
                var method = items[0].InstMeth + ".meth";
                _cardMethodInfo["Left"] = _cardMethodInfo["Right"] = method;
            }
            else
            {
                // Outside Tandem the first item at each position supplies that card's method. A
                // position with no item maps to an empty string.
                var leftInstrumentMeth = string.Empty;
                var rightInstrumentMeth = string.Empty;

                if (items.Any(x => x.ExtraColumnData["GhCardPosition"].Equals("Left")))
                {
                    var leftSequenceItemViewModel = items.FirstOrDefault(x => x.ExtraColumnData["GhCardPosition"].Equals("Left"));
                    if (leftSequenceItemViewModel != null)
                    {
                        leftInstrumentMeth = leftSequenceItemViewModel.InstMeth + ".meth";
                    }
                }

                if (items.Any(x => x.ExtraColumnData["GhCardPosition"].Equals("Right")))
                {
                    var rightSequenceItemViewModel = items.FirstOrDefault(x => x.ExtraColumnData["GhCardPosition"].Equals("Right"));
                    if (rightSequenceItemViewModel != null)
                    {
                        rightInstrumentMeth = rightSequenceItemViewModel.InstMeth + ".meth";
                    }
                }
                _cardMethodInfo["Left"] = leftInstrumentMeth;
                _cardMethodInfo["Right"] = rightInstrumentMeth;
            }
        }

        /// <summary>
        /// Adjust card position for "Basic type" sequence.
        /// "Left, Right, Left, Right ....." pattern to "Right, Right, Right, Right......"
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        public void AdjustCardPositionForBasicTypeSequence(ISequenceData sequence)
        {
            // The conditions are checked in order. IsTandemSequence runs only after
            // IsGateheadSequence is true, so its ArgumentException cannot arise here; a null
            // sequence still throws ArgumentNullException.
            if (this.IsFullGatesheadConfiguration && !this.CanLcSupportTandemMode && this.IsGateheadSequence(sequence)
                && !this.IsTandemSequence(sequence))
            {
                foreach (SampleInformation sampleInformation in sequence.Samples)
                {
                    SampleExtensionInfo sampleExtensionInfo = sampleInformation.GetExtensionInfo();
                    // Only Left is changed, so Left, Right, Left becomes Right, Right, Right.
                    // Other values stay as they are.
                    if ((string)sampleExtensionInfo.CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] == "Left")
                    {
                        sampleExtensionInfo.CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] = "Right";
                        sampleInformation.SetExtensionInfo(sampleExtensionInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the run mode from extension information.
        /// </summary>
        /// <param name="info">The information.</param>
        public GhInfoCapability.GhRunMode GetRunModeFromExtensionInfo(SequenceExtensionInfo info)
        {
            if (info?.Capabilities == null || !info.Capabilities.ContainsKey(CapabilityTypes.GhInfo))
            {
                // With no extension info or no GhInfo, the run mode defaults to Single.
                return GhInfoCapability.GhRunMode.Single;
            }

            var ghInfoCapability = info.Capabilities[CapabilityTypes.GhInfo] as GhInfoCapability;
            // An MSOnly sequence opened on a configuration that is not MSOnly is read as Single. A
            // GhInfo entry of another type also gives Single.
            if (ghInfoCapability != null
                && ghInfoCapability.RunMode == GhInfoCapability.GhRunMode.MSOnly
                && !this.IsGhMsOnlyConfiguration)
            {
                return GhInfoCapability.GhRunMode.Single;
            }

            return ghInfoCapability?.RunMode ?? GhInfoCapability.GhRunMode.Single;
        }

        /// <summary>
        /// Gets the fail over mode from extension information
        /// </summary>
        /// <param name="info">The Sequence extension info</param>
        public bool GetFailOverModeFromExtensionInfo(SequenceExtensionInfo info)
        {
            if (info?.Capabilities == null || !info.Capabilities.ContainsKey(CapabilityTypes.GhInfo))
            {
                // Missing info, a missing GhInfo entry or one of another type all count as
                // fail-over off.
                return false;
            }

            var ghInfoCapability = info.Capabilities[CapabilityTypes.GhInfo] as GhInfoCapability;
            return ghInfoCapability != null && ghInfoCapability.FailOverMode == GhInfoCapability.GhFailOverMode.Enable;
        }

        /// <summary>
        /// Updates instrument methods used to json
        /// </summary>
        /// <param name="instMethodsList">List of instrument methods used</param>
        public void UpdateInstrumentMethodsUsedToJson(IList<string> instMethodsList)
        {
            // Keeps the newest names first, then the stored ones, with duplicates dropped and at
            // most three kept. For example, stored ["a","b","c"] plus new ["d","b"] gives
            // ["d","b","a"]. The limit of three applies only when a file already exists, so a
            // first write of five names stores all five.
            var path = RecentUsedMethodFilePath;
            
            // A null list leaves the file untouched.
            if(instMethodsList != null)
            {
                if (File.Exists(path))
                {
                    var recentUsedMethodNames = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(path)).ToList();
                    instMethodsList = instMethodsList.Concat(recentUsedMethodNames).Distinct().Take(3).ToList();
                }
                // Creates the GH folder on first use; if it already exists, nothing changes.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(instMethodsList));
            }
        }

        /// <summary>
        /// Gets the instrument methods used, as UpdateInstrumentMethodsUsedToJson keeps them
        /// </summary>
        public string[] GetInstrumentMethodsUsedFromJson()
        {
            var path = RecentUsedMethodFilePath;
            // A missing file gives an empty array. Otherwise the names come back in the order
            // UpdateInstrumentMethodsUsedToJson wrote them.
            return File.Exists(path) ? JsonConvert.DeserializeObject<string[]>(File.ReadAllText(path)) : new string[0];
        }

        #endregion public properties

        #region private methods

        /// <summary>
        /// Applications the initialized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ApplicationInitialized(object sender, EventArgs e)
        {
            // Read once. If the model's configuration is later replaced, this controller keeps the
            // instance it saw here.
            _gatesheadConfiguration = _applicationController.SystemModel.GatesheadConfiguration;
            // Unsubscribing makes this run only once. The application controller is dropped
            // afterwards, so no member may use it after initialization.
            _applicationController.ApplicationInitialized -= ApplicationInitialized;
            _applicationController = null;
        }

        #endregion private methods
    }
}
