/*
 * Tests of the GH sequence controller: conversions between sequence kinds, card-position and
 * run-mode rules, the per-card method lookup, and the store of recently used instrument methods.
 * Each test starts a host, mostly with a full configuration, and builds plain sequences or item
 * lists with the helpers at the end. Positions are read back from each sample's GhInfo capability
 * data, or from each item's "GhCardPosition" extra column. SetSequenceCapabilities changes the run
 * mode that later controller calls use, so the order of calls within a test matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Extensions;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.StandIn;
using Xunit;
using RunMode = Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability.GhRunMode;

namespace BrimerelFisher.Xcalibur.Gateshead.Tests
{
    public class GhSequenceControllerTests
    {
        /// <summary>
        /// Single-pump (false) makes the position column read-only and dual-pump leaves it
        /// editable. Either way, the run mode is Single and every sample goes Right.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public async Task ConvertNonGhSequence_UnderAFullConfiguration_GivesASingleRunModeSequenceWithEverySampleRight(bool isDualPumpSystem, bool expectedReadOnly)
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var sequence = Sequence(2);

                controller.ConvertNonGhSequenceToGhSequence(sequence, isDualPumpSystem);

                Assert.True(controller.IsGateheadSequence(sequence));
                Assert.Equal(RunMode.Single, GhInfo(sequence).RunMode);
                // Conversion sets the controller's own run mode as well as the one stored in the
                // sequence.
                Assert.Equal(RunMode.Single, controller.RunMode);
                var extraColumns = (ExtraColumnsCapability)sequence.Info.GetExtensionInfo().Capabilities[CapabilityTypes.ExtraColumns];
                Assert.Equal(expectedReadOnly, extraColumns.ExtraColumns["GhCardPosition"].ReadOnly);
                Assert.Equal(new[] { "Right", "Right" }, sequence.Samples.Select(Position).ToArray());
            }
        }

        /// <summary>
        /// An MSOnly configuration gives an MSOnly run mode. Converting the same, already converted
        /// sequence again throws ArgumentException.
        /// </summary>
        [Fact]
        public async Task ConvertNonGhSequence_UnderMsOnly_GivesAnMsOnlySequence_AndAGhSequenceIsRefused()
        {
            // An empty array means the host starts with no cards at all.
            using (var host = await TestHost.StartAsync(GhConfigurationType.MSOnly, new bool[0]))
            {
                var controller = host.Get<IGhSequenceController>();
                var sequence = Sequence(1);

                controller.ConvertNonGhSequenceToGhSequence(sequence, false);

                Assert.Equal(RunMode.MSOnly, GhInfo(sequence).RunMode);
                Assert.Throws<ArgumentException>(() => controller.ConvertNonGhSequenceToGhSequence(sequence, false));
            }
        }

        /// <summary>
        /// The sequence is made GH and switched to Tandem, and one sample is moved Left so the
        /// layout reads as tandem. Converting to single pump gives Single with every sample Right,
        /// after which a second conversion throws.
        /// </summary>
        [Fact]
        public async Task ConvertTandemSequence_GivesASingleRunModeSequenceWithEverySampleRight_AndASingleSequenceIsRefused()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var sequence = Sequence(2);
                controller.ConvertNonGhSequenceToGhSequence(sequence, false);
                var info = sequence.Info.GetExtensionInfo();
                controller.SetRunMode(info, info.Capabilities, RunMode.Tandem);
                // A sample's position lives in its GhInfo capability data under "GhCardPosition";
                // writing "Left" there directly makes the mixed layout.
                sequence.Samples[0].GetExtensionInfo().CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] = "Left";
                Assert.True(controller.IsTandemSequence(sequence));

                controller.ConvertTandemSequenceToSinglePumpSequence(sequence, false);

                Assert.Equal(RunMode.Single, GhInfo(sequence).RunMode);
                Assert.Equal(new[] { "Right", "Right" }, sequence.Samples.Select(Position).ToArray());
                Assert.Throws<ArgumentException>(() => controller.ConvertTandemSequenceToSinglePumpSequence(sequence, false));
            }
        }

        /// <summary>
        /// In single mode every item goes Left for a dual pump and Right otherwise. In tandem mode
        /// positions alternate by index from Left (0 Left, 1 Right, 2 Left, 3 Right), even with the
        /// dual-pump flag false.
        /// </summary>
        [Fact]
        public async Task SetGhCardPosition_IsLeftForADualPumpAndRightOtherwise_InSingleMode_AndAlternatesInTandemMode()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var items = Items(4);

                controller.SetGhCardPosition(items, true);
                Assert.Equal(new[] { "Left", "Left", "Left", "Left" }, items.Select(CardPosition).ToArray());
                controller.SetGhCardPosition(items, false);
                Assert.Equal(new[] { "Right", "Right", "Right", "Right" }, items.Select(CardPosition).ToArray());

                // From here on the controller uses the Tandem run mode; nothing later in this test
                // resets it.
                controller.SetSequenceCapabilities(GhCapabilities(RunMode.Tandem));
                controller.SetGhCardPosition(items, false);
                Assert.Equal(new[] { "Left", "Right", "Left", "Right" }, items.Select(CardPosition).ToArray());
            }
        }

        /// <summary>
        /// In single mode item 0 is Right with "first" and item 1 is moved Left with "second", so
        /// each card gets its own item's method with ".meth" appended.
        /// </summary>
        [Fact]
        public async Task CardMethodInfo_GivesOneMethodToBothCardsInTandemMode_AndEachCardItsOwnInSingleMode()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var items = Items(2);
                items[0].InstMeth = "first";
                items[1].InstMeth = "second";
                controller.SetGhCardPosition(items, false);
                items[1].ExtraColumnData["GhCardPosition"] = "Left";

                controller.ConstructCardMethodInfoFromSequence(Sequence(2), items);
                Assert.Equal("second.meth", controller.GetMethodForCard("Left"));
                Assert.Equal("first.meth", controller.GetMethodForCard("Right"));
                // An empty position gives string.Empty, not null or an exception.
                Assert.Equal(string.Empty, controller.GetMethodForCard(string.Empty));

                controller.SetSequenceCapabilities(GhCapabilities(RunMode.Tandem));
                controller.ConstructCardMethodInfoFromSequence(Sequence(2), items);
                // In tandem mode both cards read "first.meth", although item 1 still says Left
                // with "second".
                Assert.Equal("first.meth", controller.GetMethodForCard("Left"));
                Assert.Equal("first.meth", controller.GetMethodForCard("Right"));
            }
        }

        /// <summary>
        /// Run mode and fail-over are written into the extension info and read back. Going back to
        /// Single makes fail-over read false.
        /// </summary>
        [Fact]
        public async Task RunModeAndFailOverMode_AreReadBackFromTheExtensionInfo_AndFailOverIsOnlyKeptInTandemMode()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var sequence = Sequence(1);
                controller.ConvertNonGhSequenceToGhSequence(sequence, false);
                var info = sequence.Info.GetExtensionInfo();

                controller.SetRunMode(info, info.Capabilities, RunMode.Tandem);
                controller.SetFailOverMode(info, true);
                Assert.Equal(RunMode.Tandem, controller.GetRunModeFromExtensionInfo(info));
                Assert.True(controller.GetFailOverModeFromExtensionInfo(info));

                controller.SetRunMode(info, info.Capabilities, RunMode.Single);
                Assert.Equal(RunMode.Single, controller.GetRunModeFromExtensionInfo(info));
                Assert.False(controller.GetFailOverModeFromExtensionInfo(info));

                // MSOnly set straight on the capability reads back as Single, not MSOnly.
                GhInfo(sequence).RunMode = RunMode.MSOnly;
                Assert.Equal(RunMode.Single, controller.GetRunModeFromExtensionInfo(info));
            }
        }

        /// <summary>
        /// One sample is moved Left by hand; the adjustment is expected to put it back Right.
        /// </summary>
        [Fact]
        public async Task AdjustCardPositionForBasicTypeSequence_MovesLeftSamplesRight_WhenTheLcCannotRunTandem()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                var controller = host.Get<IGhSequenceController>();
                var sequence = Sequence(2);
                controller.ConvertNonGhSequenceToGhSequence(sequence, false);
                sequence.Samples[0].GetExtensionInfo().CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"] = "Left";

                controller.AdjustCardPositionForBasicTypeSequence(sequence);

                Assert.Equal(new[] { "Right", "Right" }, sequence.Samples.Select(Position).ToArray());
            }
        }

        [Fact]
        public async Task InstrumentMethodsUsed_AreKeptNewestFirst_Distinct_AtMostThree_OnAMachineWithoutTheFolder()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }))
            {
                // The folder and everything in it are deleted first, so the first read starts from
                // nothing.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brimerel/Xcalibur/GH");
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                var controller = host.Get<IGhSequenceController>();
                Assert.Empty(controller.GetInstrumentMethodsUsedFromJson());

                // Worked trace: [a,b] gives a,b. Then [c,a] moves a to the front behind c, with no
                // duplicate: c,a,b. Then [d] gives d,c,a, and b drops off past the limit of three.
                controller.UpdateInstrumentMethodsUsedToJson(new[] { "a", "b" });
                Assert.Equal(new[] { "a", "b" }, controller.GetInstrumentMethodsUsedFromJson());
                controller.UpdateInstrumentMethodsUsedToJson(new[] { "c", "a" });
                Assert.Equal(new[] { "c", "a", "b" }, controller.GetInstrumentMethodsUsedFromJson());
                controller.UpdateInstrumentMethodsUsedToJson(new[] { "d" });
                Assert.Equal(new[] { "d", "c", "a" }, controller.GetInstrumentMethodsUsedFromJson());
            }
        }

        /// <summary>
        /// Builds a sequence with the given number of default samples and no GH info yet.
        /// </summary>
        private static SequenceData Sequence(int samples)
        {
            var sequence = new SequenceData();
            for (var i = 0; i < samples; i++)
            {
                sequence.Samples.Add(new SampleInformation());
            }

            return sequence;
        }

        private static ObservableBindingList<SequenceItemViewModel> Items(int count)
        {
            var items = new ObservableBindingList<SequenceItemViewModel>();
            for (var i = 0; i < count; i++)
            {
                items.Add(new SequenceItemViewModel());
            }

            return items;
        }

        /// <summary>
        /// Holds only a GhInfo capability with the given run mode, for SetSequenceCapabilities.
        /// </summary>
        private static Dictionary<CapabilityTypes, BaseCapability> GhCapabilities(RunMode runMode)
        {
            return new Dictionary<CapabilityTypes, BaseCapability> { [CapabilityTypes.GhInfo] = new GhInfoCapability { RunMode = runMode } };
        }

        /// <summary>
        /// Casts with no checks, so it is only used on sequences that have already been converted.
        /// </summary>
        private static GhInfoCapability GhInfo(ISequenceData sequence) => (GhInfoCapability)sequence.Info.GetExtensionInfo().Capabilities[CapabilityTypes.GhInfo];

        private static string Position(SampleInformation sample) => (string)sample.GetExtensionInfo().CapabilityData[CapabilityTypes.GhInfo]["GhCardPosition"];

        private static string CardPosition(SequenceItemViewModel item) => (string)item.ExtraColumnData["GhCardPosition"];
    }
}
