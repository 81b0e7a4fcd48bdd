/*
 * Tests of the GH card controller, at start-up and when card events arrive. Each test starts a
 * host over the in-memory service with a chosen configuration type and one insertion flag for each
 * card. Start-up results are read from the application controller's system model. The tests then
 * raise later events through the service and check the controller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Xunit;

namespace BrimerelFisher.Xcalibur.Gateshead.Tests
{
    public class GhCardControllerTests
    {
        /// <summary>
        /// The first card is out and the second is in, so both GH configuration types see a card
        /// inserted, while MSOnly reports false even so.
        /// </summary>
        [Theory]
        [InlineData(GhConfigurationType.Full, true)]
        [InlineData(GhConfigurationType.LIQUID_CHROMATOGRAPHY_OPTIONS_SUBSET, true)]
        [InlineData(GhConfigurationType.MSOnly, false)]
        public async Task StartUp_StoresTheConfigurationAndWhetherACardIsInserted_InAGhScenarioOnly(GhConfigurationType configurationType, bool expectedInserted)
        {
            using (var host = await TestHost.StartAsync(configurationType, new[] { false, true }))
            {
                var model = host.Get<IApplicationControllerBase>().SystemModel;
                // Same, not Equal: the model keeps the very response object that the service
                // returned.
                Assert.Same(host.Service.Configuration, model.GatesheadConfiguration);
                Assert.Equal(expectedInserted, model.IsGatesheadCardInserted);
                Assert.Equal(expectedInserted, host.Get<IGhCardController>().CardInserted);
            }
        }

        /// <summary>
        /// With AnswersConfiguration false, the service's configuration call waits on an endless
        /// Task.Delay that is cancelled only when the caller's timeout runs out. Start-up is
        /// expected to give up and store a fresh configuration of type None.
        /// </summary>
        [Fact]
        public async Task StartUp_WhenTheServiceDoesNotAnswerWithinGhClientTimeout_StoresAnEmptyConfiguration()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true }, answersConfiguration: false))
            {
                var model = host.Get<IApplicationControllerBase>().SystemModel;
                Assert.NotSame(host.Service.Configuration, model.GatesheadConfiguration);
                Assert.Equal(GhConfigurationType.None, model.GatesheadConfiguration.GatesheadConfigurationType);
                Assert.False(model.IsGatesheadCardInserted);
            }
        }

        /// <summary>
        /// Card 1 starts in and card 2 out. Removing card 1 clears CardInserted without raising
        /// anything. Inserting card 2 sets it again and raises CurrentEasyCardInserted once, with
        /// id "2".
        /// </summary>
        [Fact]
        public async Task CardInsertedEvents_UpdateCardInserted_AndOnlyAnInsertIsPassedOn()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { true, false }))
            {
                var controller = host.Get<IGhCardController>();
                var inserted = new List<string>();
                controller.CurrentEasyCardInserted += (sender, e) => inserted.Add(e.CardId);

                host.Service.SetCardInserted("1", false);
                Assert.False(controller.CardInserted);

                host.Service.SetCardInserted("2", true);
                Assert.True(controller.CardInserted);
                Assert.Equal(new[] { "2" }, inserted);
            }
        }

        /// <summary>
        /// No card is in at start. OptimizeCard raises a status event and then a completed event,
        /// and the completed event alone turns CardInserted true. The list order checks that each
        /// service event reaches its own controller event.
        /// </summary>
        [Fact]
        public async Task OtherCardEvents_ReachTheirCurrentEvents_AndAnOptimizeCompletedSetsCardInserted()
        {
            using (var host = await TestHost.StartAsync(GhConfigurationType.Full, new[] { false, false }))
            {
                var controller = host.Get<IGhCardController>();
                var raised = new List<string>();
                controller.CurrentEasyCardOptimizeStatusChanged += (sender, e) => raised.Add("status " + e.CardId);
                controller.CurrentEasyCardOptimizeCompleted += (sender, e) => raised.Add("optimized " + e.CardId);
                controller.CurrentEasyCardFailure += (sender, e) => raised.Add("failed " + e.CardId);
                controller.CurrentDeviceSourceChanged += (sender, e) => raised.Add("source changed");
                controller.CurrentDeviceSourceDetected += (sender, e) => raised.Add("source detected");
                Assert.False(controller.CardInserted);

                host.Service.OptimizeCard("1");
                host.Service.FailCard("2");
                host.Service.ChangeDeviceSource();
                host.Service.DetectDeviceSource();

                Assert.True(controller.CardInserted);
                Assert.Equal(new[] { "status 1", "optimized 1", "failed 2", "source changed", "source detected" }, raised);
            }
        }

        /// <summary>
        /// Full with both cards in gives true; Full with the second card out gives false; MSOnly
        /// gives false even with every card in.
        /// </summary>
        [Theory]
        [InlineData(GhConfigurationType.Full, true, true)]
        [InlineData(GhConfigurationType.Full, false, false)]
        [InlineData(GhConfigurationType.MSOnly, true, false)]
        public async Task IsAllCardsInserted_OnlyWhenEveryCardIsInsertedInAGhConfiguration(GhConfigurationType configurationType, bool secondCardInserted, bool expected)
        {
            using (var host = await TestHost.StartAsync(configurationType, new[] { true, secondCardInserted }))
            {
                Assert.Equal(expected, host.Get<IGhCardController>().IsAllCardsInserted());
            }
        }
    }
}
