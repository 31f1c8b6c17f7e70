/*
 * Tests how saved activities are judged complete: each test builds an activity with
 * ActivityWorld.NewActivity, saves it through the create-command handler with ActivityWorld.Save,
 * and then reads CompletionIndicator, LocalStatus or the calculator's result. xUnit makes a new
 * instance of the class for every test, so each test gets a fresh world. Tests can therefore
 * change the shared definition or the visibility rule without affecting one another. Saving must
 * also reject activities that break the sub-activity rules.
 */
using System;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Exceptions;
using Peltezo.Naturdata.Domain.Impl;
using Xunit;

namespace Peltezo.Naturdata.Tests.Domain
{
    public class ActivityCompletionTests
    {
        /// <summary>
        /// Fresh for each test, so the definition and rule edits below stay within one test.
        /// </summary>
        private readonly ActivityWorld _world = new ActivityWorld();

        /// <summary>
        /// The rule's VBVID of 3 matches the VBVID that ActivityWorld gives the dependent reg
        /// definition, and Vbv[0] is the rule the theory below flips.
        /// </summary>
        public ActivityCompletionTests()
        {
            // the dependent code reg (11) is shown only when code reg 10 holds 5 or 6
            _world.Vbv.Add(new VisibleByValueStructure { VBVID = 3, RegDefinitionId = ActivityWorld.CodeDef, Kriterie = "5;6", Visible = true });
        }

        [Fact]
        public void SavedActivityWithAllRequiredData_IsClosed_AndCommittedOnceItHasAServerId()
        {
            // Code 7 is not in "5;6", so reg 11 stays hidden, and every other reg besides code reg
            // 10 is optional, which makes the activity complete.
            var activity = _world.Save(ActivityWorld.NewActivity(7));

            Assert.True(activity.CompletionIndicator(_world.Vbv));
            Assert.True(activity.SubActivities.Single().CompletionIndicator);
            Assert.Equal(LocalActivityStatus.Closed, activity.LocalStatus(_world.Vbv));

            // A server identifier is what turns a complete activity from Closed into Committed.
            var committed = ActivityWorld.NewActivity(7);
            committed.Identifier = 4711;
            Assert.Equal(LocalActivityStatus.Committed, _world.Save(committed).LocalStatus(_world.Vbv));
        }

        /// <summary>
        /// With Visible false the rule works the other way round: code 5 hides reg 11, while code 7
        /// leaves it shown, required and missing.
        /// </summary>
        [Theory]
        [InlineData(true, 7, true)]   // rule hides the dependent reg: not required
        [InlineData(true, 5, false)]  // rule shows it: required and missing
        [InlineData(false, 5, true)]  // inverted rule hides it for the listed codes
        [InlineData(false, 7, false)]
        public void VisibleByValueRule_DecidesWhetherTheDependentRegIsRequired(bool visible, int triggerCode, bool complete)
        {
            _world.Vbv[0].Visible = visible;
            var activity = _world.Save(ActivityWorld.NewActivity(triggerCode));

            var result = new CompletionCalculationResult();
            var sub = activity.SubActivities.Single();
            new ActivityCompletionCalculator().CalculateSubActivityCompletion(activity, sub, sub.SubActivityDefinitionStructure, _world.Vbv, result);

            Assert.Equal(complete, result.Result);
            Assert.Equal(complete, activity.CompletionIndicator(_world.Vbv));
            // An incomplete result names the reg definition that is missing, as "RegDefId: 11".
            if (!complete)
                Assert.Contains(result.Messages, m => m.Contains("RegDefId: " + ActivityWorld.DependentCodeDef));
        }

        [Fact]
        public void MissingPurposeOrUnnamedLocation_OrRequiredSubActivityLocation_LeavesActivityOpen()
        {
            // Without a purpose the activity stays Opened, even though all its regs are complete.
            var noPurpose = ActivityWorld.NewActivity(7);
            noPurpose.PurposeId = null;
            Assert.Equal(LocalActivityStatus.Opened, _world.Save(noPurpose).LocalStatus(_world.Vbv));

            var unnamed = ActivityWorld.NewActivity(7);
            // An empty location name is enough on its own to leave the activity incomplete.
            unnamed.Location.Name = "";
            Assert.False(_world.Save(unnamed).CompletionIndicator(_world.Vbv));

            var subDef = _world.Definition.SubActivityDefinitionStructures[0];
            // NewActivity gives the sub-activity no location, so requiring one makes both the
            // sub-activity and the activity incomplete.
            subDef.GeographicallyLocatedIndicator = subDef.IsLocationRequired = true;
            var activity = _world.Save(ActivityWorld.NewActivity(7));
            Assert.False(activity.CompletionIndicator(_world.Vbv));
            Assert.False(activity.SubActivities.Single().CompletionIndicator);
        }

        [Fact]
        public void RequiredTextRegThatIsMissing_LeavesTheSubActivityOpen()
        {
            // The text reg is optional in ActivityWorld, so this makes it required while
            // NewActivity still adds no text reg.
            _world.Definition.SubActivityDefinitionStructures[0].RegDefinitionStructures.Single(r => r.Identifier == ActivityWorld.TextDef).OptionalIndicator = false;
            var activity = _world.Save(ActivityWorld.NewActivity(7));

            var result = new CompletionCalculationResult();
            var sub = activity.SubActivities.Single();
            new ActivityCompletionCalculator().CalculateSubActivityCompletion(activity, sub, sub.SubActivityDefinitionStructure, _world.Vbv, result);

            Assert.False(result.Result);
            Assert.Contains(result.Messages, m => m.Contains("RegDefId: " + ActivityWorld.TextDef));
        }

        [Fact]
        public void SubActivityRules_RejectOutOfRangeNumbersSecondSingleRegsAndUnknownDefinitions()
        {
            var tooBig = ActivityWorld.NewActivity(7);
            // 51 is one above the MaxMeasure of 50 on the number reg definition.
            tooBig.SubActivityStructures[0].NumRegStructures.Add(new NumRegStructure { RegDefinitionIdentifier = ActivityWorld.NumDef, Value = 51 });
            Assert.Throws<DomainEntityStateValidationException>(() => _world.Save(tooBig));

            var twice = ActivityWorld.NewActivity(7);
            // Code reg 10 has no MultiIndicator, so a second code reg for it is refused when
            // saving.
            twice.SubActivityStructures[0].CodeRegStructures.Add(new CodeRegStructure { RegDefinitionIdentifier = ActivityWorld.CodeDef, CodeIdentifier = 8 });
            Assert.Throws<DomainEntityStateValidationException>(() => _world.Save(twice));

            var unknown = ActivityWorld.NewActivity(7);
            // No sub-activity definition has id 99, so the lookup fails with missing metadata
            // rather than a validation error.
            unknown.SubActivityStructures[0].SubActivityDefinitionIdentifier = 99;
            Assert.Throws<MissingMetadataException>(() => _world.Save(unknown));
        }
    }
}
