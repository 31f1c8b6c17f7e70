/*
 * Runs the client's activity jobs against the seeded database without the screens: forms are built
 * from sub-activity definitions, saved locally through IActivityService, read back through
 * IActivityReadModelFacade, edited with command batches, searched, committed, and exported to and
 * imported from .nat files. The helpers form one path. Regs builds the controls of a sub-activity.
 * A fill delegate sets their values. Collect validates the visible ones and gathers them into a
 * SubActivityStructure. SaveNew adds core data, program and location and saves the result. Each
 * activity gets a fresh GUID in its journal number, so a search by that journal number picks out
 * only the test's own activity in the shared database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Castle.MicroKernel.Registration;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Client.ActionHandlers;
using Peltezo.Naturdata.Client.Builders;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.MetadataRepository;
using Peltezo.Naturdata.NaturDbService13Proxy;
using ExportActivityTask = Peltezo.Naturdata.Client.Tasks.ExportActivityTask;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// List and child activities, create, open/edit/save, places and main areas, .nat export/import, below the
    /// screens in ClientSession's signed-in session (seed: program 10 with child 11 "Vandhuller", sub-activity 210 with code
    /// reg 220 (list 300), species 221, number 222, nature type 223, text 224; code 304 makes sub-activity 211 visible).
    /// ViewModelServiceInstaller and ActionActivityHandlerInstaller scan the client assembly, which Mono can't (WPF types),
    /// so the classes they register by convention and the jobs below reach are registered here the same way.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class RegistrationJobsTests
    {
        /// <summary>
        /// Serialises the check-then-register in the constructor, so two test classes constructed
        /// at the same time cannot both find a component missing and register it twice.
        /// </summary>
        private static readonly object Gate = new object();

        /// <summary>
        /// Reading ClientSession.User runs ClientSession's sign-in before anything is resolved from
        /// the container; the value itself is not used.
        /// </summary>
        public RegistrationJobsTests()
        {
            var user = ClientSession.User;
            lock (Gate)
            {
                var c = Container.Current;
                // A singleton, so every control built in the process shares one VbvTriggerManager.
                // The visibility test depends on this: a code control from one Regs call changes
                // the visibility of controls built by another call.
                if (!c.Kernel.HasComponent(typeof(VbvTriggerManager))) c.Register(Component.For<VbvTriggerManager>().LifestyleSingleton());
                // Transient, so each Resolve gives a new instance; the HasComponent check lets
                // later constructors skip types that are already registered.
                foreach (var t in new[] { typeof(RegCodeControlViewModel), typeof(RegCodeYesNoControlViewModel), typeof(MessageListViewModel),
                    typeof(ChildActivityViewModel), typeof(MainWindowViewModel), typeof(ExportChildActivityHandler), typeof(OpenChildActivityHandler), typeof(DeleteChildActivityHandler) })
                    if (!c.Kernel.HasComponent(t)) c.Register(Component.For(t).LifestyleTransient());
            }
        }

        private static T Resolve<T>() { return Container.Current.Resolve<T>(); }

        /// <summary>
        /// Single throws if activity definition 11 has no sub-activity with this id, or more than
        /// one, so a seed mismatch fails the test at this point.
        /// </summary>
        private static SubActivityDefinitionStructure Definition(int subId)
        {
            return Resolve<IActivityDefinitionRepository>().GetBy(11).SubActivityDefinitionStructures.Single(s => s.Id == subId);
        }

        // the registration controls of one sub-activity as ActivityViewModel builds them (with the saved data when opened); the
        // species controls are left out: their base resolves IDialogService, whose MessageBoxResult signatures don't load on Mono
        private static List<RegControlViewModelBase> Regs(SubActivityDefinitionStructure definition, SubActivityStructure data = null)
        {
            // Ordering by GroupIndicator and then SortOrder fixes the control order. Callers use
            // OfType<>().Single() on the result, which assumes definition 210 has exactly one
            // control of each kind.
            return definition.RegDefinitionStructures.Where(r => r.RegTypeCode != RegType.Species).OrderBy(x => x.GroupIndicator).ThenBy(a => a.SortOrder).Select(reg =>
            {
                // Each control goes through one builder chain: editable unless the definition
                // marks it non-editable, tagged with the activity name, the sub-activity name and
                // a new GUID, then given its visibility rule and area decision.
                var model = SubActivityRegBuilder.Build(reg).Editable(!reg.IsNonEditable).WithActivityName("Vandhuller").WithSubActivity(definition.Name, definition.MultiIndicator, Guid.NewGuid()).ApplyVBVIDRule().DecideArea(definition);
                // For an opened activity, WithData loads the stored values into the control; a new
                // form is returned empty.
                return data == null ? model : model.WithData(data);
            }).ToList();
        }

        /// <summary>
        /// Mirrors what saving a form keeps: hidden controls are neither validated nor added, and a
        /// control that fails Validate fails the test with its own error text.
        /// </summary>
        private static SubActivityStructure Collect(Guid id, SubActivityDefinitionStructure definition, IEnumerable<RegControlViewModelBase> regs)
        {
            // The id is passed in, so a form rebuilt from a stored sub-activity keeps that
            // sub-activity's id, which RegChangesDetector and ChangeSubActivityRegsCommand compare
            // against.
            var sub = new SubActivityStructure { Id = id, Name = definition.Name, SubActivityDefinitionIdentifier = definition.Id, Order = 1 };
            foreach (var reg in regs.Where(r => r.IsVisible))
            {
                string error;
                Assert.True(reg.Validate(out error), error);
                sub.AddRegControl(reg);
            }
            return sub;
        }

        // what ActivityBuilder.FromCoreData makes of the core data form (ActivityCoreDataViewModel needs IDialogService, see above)
        private static ActivityStructure CoreData(string journal)
        {
            // Fixed core data: a start time, purpose 601 and inventor 500 read from the
            // repository. The sub-activity and BSACS lists start empty, so later Add calls have a
            // list to add to.
            return new ActivityStructure
            {
                StartDateTime = new DateTime(2026, 5, 4, 9, 0, 0), JournalNumber = journal, PurposeId = 601, InventorStructures = Resolve<IInventorRepository>().GetBy(new List<int> { 500 }).ToList(),
                SubActivityStructures = new List<SubActivityStructure>(), BSACSs = new List<ActivityBSACSStructure>()
            };
        }

        /// <summary>
        /// The fill delegate receives the freshly built controls of sub-activity 210 and sets
        /// whatever the test needs. An identifier of 0 leaves a purely local activity; the export
        /// test passes a non-zero one. The location defaults to a point named Skovsøen.
        /// </summary>
        private static ActivityStructure SaveNew(string journal, Action<List<RegControlViewModelBase>> fill, int identifier = 0, LocationStructure location = null)
        {
            var regs = Regs(Definition(210));
            fill(regs);
            var activity = CoreData(journal).WithActivityDefinition(Resolve<IActivityDefinitionRepository>().GetBy(11)).WithProgram(Resolve<IProgramRepository>().GetBy(11)).WithDocument(new List<DocumentStructure>());
            activity.Location = location ?? new LocationStructure { ID = Guid.NewGuid(), ObjectId = Guid.NewGuid(), Name = "Skovsøen", ShapeWkt = "POINT (550000 6200000)", SRId = 25832, GeomType = 3 };
            var sub = Collect(Guid.NewGuid(), Definition(210), regs);
            // The species entry is added only when a code was chosen, so an empty fill saves no
            // species.
            if (regs.OfType<RegCodeControlViewModel>().Single().SelectedCode != null) // a filled form: what the species control adds
                sub.SpeciesRegStructures.Add(new SpeciesRegStructure { RegDefinitionIdentifier = 221, SpeciesIdentifier = 401, FrequencyCode = 312 });
            activity.SubActivityStructures.Add(sub);
            activity.LocalGUID = Guid.NewGuid();
            // Becomes the activity's server identifier; found search items report it as
            // ActivityId.
            activity.Identifier = identifier;
            // The authority is the signed-in user's municipality; the first test expects this to
            // be 101.
            activity.AuthorityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID;
            // SaveLocallyNewActivity returns the new local id, and GetById reads the stored
            // activity back, so every assertion checks what was stored rather than the structure
            // that was built.
            return Resolve<IActivityReadModelFacade>().GetById(Resolve<IActivityService>().SaveLocallyNewActivity(activity));
        }

        /// <summary>
        /// Fills every non-species control of sub-activity 210: code 302 (which leaves sub-activity
        /// 211 hidden), number 40, a text, and nature type 701 at 60 percent. Each
        /// Children.Single() assumes one child per control.
        /// </summary>
        private static void FillAll(List<RegControlViewModelBase> regs)
        {
            var code = regs.OfType<RegCodeControlViewModel>().Single();
            code.SelectedCode = code.Codes.Single(c => c.Id == 302);
            ((OneNumControlViewModel)regs.OfType<RegNumControlViewModel>().Single().Children.Single()).Value = 40;
            ((OneTxtControlViewModel)regs.OfType<RegTxtControlViewModel>().Single().Children.Single()).Value = "Klart vand";
            var nature = (OneNatTypeControlViewModel)regs.OfType<RegNatTypeControlViewModel>().Single().Children.Single();
            nature.SetSelectedItem(701);
            nature.Percentage = 60;
        }

        [Fact]
        public void NewActivity_FormBuiltFromTheDefinition_IsSavedLocallyWithEveryRegistration()
        {
            // The journal number holds a new GUID, so the search at the end can only match this
            // activity.
            var saved = SaveNew("J-" + Guid.NewGuid(), FillAll);

            // Program id and name come from WithProgram(GetBy(11)), purpose 601 comes from
            // CoreData, and authority 101 comes from the signed-in user's municipality.
            Assert.Equal(new object[] { 11, "Vandhuller", 601, 101 }, new object[] { saved.ProgramId, saved.ProgramName, saved.PurposeId, saved.AuthorityId });
            Assert.Equal(new DateTime(2026, 5, 4), saved.StartDateTime.Date);
            Assert.Equal(new[] { 500 }, saved.InventorStructures.Select(i => i.Identifier));
            Assert.Equal("Skovsøen", saved.Location.Name);
            var sub = saved.SubActivityStructures.Single();
            Assert.Equal(210, sub.SubActivityDefinitionIdentifier);
            // A form filled by FillAll counts as complete; the States test shows that an empty
            // form stays open.
            Assert.True(sub.CompletionIndicator);
            Assert.Equal(302, sub.CodeRegStructures.Single(r => r.RegDefinitionIdentifier == 220).CodeIdentifier);
            Assert.Equal(40, sub.NumRegStructures.Single(r => r.RegDefinitionIdentifier == 222).Value);
            Assert.Equal("Klart vand", sub.TextRegStructures.Single(r => r.RegDefinitionIdentifier == 224).ValueText);
            // Nature type and cover percentage are flattened into one sequence, so {701, 60}
            // checks both values and that there is only one entry.
            Assert.Equal(new[] { 701, 60 }, sub.NatTypeRegStructures.Where(r => r.RegDefinitionIdentifier == 223).SelectMany(r => new[] { r.NaturTypeIdentifier, r.HabitatsPercentageOfCover }));
            Assert.Equal(401, sub.SpeciesRegStructures.Single(r => r.RegDefinitionIdentifier == 221).SpeciesIdentifier);
            // ActivityState.All makes the local search ignore whether the activity is open or
            // closed.
            Assert.Contains(Resolve<IActivityService>().Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = saved.JournalNumber }), a => a.Id == saved.Id);
        }

        [Fact]
        public void Form_VisibleByValueRule_ACodeShowsTheRuledRegistrations_AnotherHidesThem_HiddenOnesAreNotSaved()
        {
            // These lists record every visibility event raised while the controls change,
            // including the VBVIDs each event carries.
            var shown = new List<RegVbvTriggerEventData>();
            var hidden = new List<RegVbvTriggerEventData>();
            var events = Resolve<IEventAggregator>();
            var showToken = events.GetEvent<RegVbvVisibleTriggerEvent>().Subscribe(shown.Add);
            var hideToken = events.GetEvent<RegVbvInvisibleTriggerEvent>().Subscribe(hidden.Add);
            try
            {
                // The controls of sub-activity 211 are built from their own Regs call, separate
                // from the code control. Their visibility changes only through the events and the
                // shared VbvTriggerManager.
                var ruled = Regs(Definition(211));
                var code = Regs(Definition(210)).OfType<RegCodeControlViewModel>().Single();
                Assert.All(ruled, r => Assert.False(r.IsVisible));

                // Choosing code 304 raises one visible event that carries VBVID 1, and the
                // controls of 211 become visible.
                code.SelectedCode = code.Codes.Single(c => c.Id == 304);
                Assert.Contains(1, shown.Single().VBVID);
                Assert.All(ruled, r => Assert.True(r.IsVisible));
                ((OneTxtControlViewModel)ruled.OfType<RegTxtControlViewModel>().Single().Children.Single()).Value = "Siden maj";

                // Switching to code 302 raises an invisible event for VBVID 1, and the controls of
                // 211 are hidden again.
                code.SelectedCode = code.Codes.Single(c => c.Id == 302);
                Assert.Contains(1, hidden.Last().VBVID);
                Assert.All(ruled, r => Assert.False(r.IsVisible));
                // The text typed while the controls were visible is dropped, because Collect skips
                // hidden controls.
                Assert.Empty(Collect(Guid.NewGuid(), Definition(211), ruled).TextRegStructures);
            }
            finally
            {
                // Unsubscribing in finally stops the lists from collecting events from later tests
                // that use the same aggregator, even when an assertion fails.
                events.GetEvent<RegVbvVisibleTriggerEvent>().Unsubscribe(showToken);
                events.GetEvent<RegVbvInvisibleTriggerEvent>().Unsubscribe(hideToken);
            }
        }

        [Fact]
        public void SingleSpecies_OffersTheDefinitionsFrequencyCodesAndNumber_AndTheChosenOnesAreSaved()
        {
            // Activity definition 14, sub-activity 230, holds registration 242, which the builder
            // turns into a single-species control.
            var definition = Resolve<IActivityDefinitionRepository>().GetBy(14).SubActivityDefinitionStructures.Single(s => s.Id == 230);
            var species = (RegSingleOldSpeciesControlViewModel)SubActivityRegBuilder.Build(definition.RegDefinitionStructures.Single(r => r.Identifier == 242))
                .WithActivityName("Småsøer").WithSubActivity(definition.Name, definition.MultiIndicator, Guid.NewGuid());

            // The frequency codes offered are exactly those of the definition, in this order.
            Assert.Equal(new[] { 311, 312, 313 }, species.FrequencyCodeList.Select(c => c.Id));
            Assert.True(species.IsFrequencyNumberVisible);

            species.SelectedOldSpecies = new OldSpeciesView { Identifier = 401 }; // what the species search hands back
            species.SelectedFrequencyCode = species.FrequencyCodeList.Single(c => c.Id == 312);
            // Hyppighed is the frequency number; it ends up in FrequencyOfMeasure.
            species.Hyppighed = 7;
            var sub = new SubActivityStructure();
            sub.AddRegControl(species);

            var reg = sub.SpeciesRegStructures.Single();
            // AddRegControl turns the species control into one SpeciesRegStructure carrying
            // registration 242, species 401, code 312 and number 7.
            Assert.Equal(new int?[] { 242, 401, 312, 7 }, new int?[] { reg.RegDefinitionIdentifier, reg.SpeciesIdentifier, reg.FrequencyCode, reg.FrequencyOfMeasure });

            // a reset leaves no registration type behind for the next species
            species.SelectedRegtype = new CodeStructure { Id = 321, Name = "Fund" };
            species.ResetValues();
            // After a reset, no registration type is carried over.
            Assert.Null(species.SelectedRegtype);

            // a saved frequency code that the code list no longer holds opens with no name
            var saved = new SubActivityStructure();
            saved.SpeciesRegStructures.Add(new SpeciesRegStructure { RegDefinitionIdentifier = 242, SpeciesIdentifier = 401, FrequencyCode = 99999 });
            // The expected value is an empty string, not null.
            Assert.Equal("", ((RegSingleOldSpeciesControlViewModel)SubActivityRegBuilder.Build(definition.RegDefinitionStructures.Single(r => r.Identifier == 242))
                .WithSubActivity(definition.Name, definition.MultiIndicator, Guid.NewGuid()).WithData(saved)).SelectedOldSpecies.FrequencyName);
        }

        [Fact]
        public void SixteenPointSpecies_TheMatrixRowKeepsTheTemporarilyIncompleteMark()
        {
            // A sixteen-point entry is marked temporarily incomplete before it goes into the
            // matrix row and comes back out.
            var pinpoint = new Reg16PointSpecies(new SpeciesStructure { Id = 401 }) { TemporaryIncompleted = true };
            // The mark must survive the round trip from pinpoint to row and back.
            Assert.True(PinpointMatrixRowViewModel.FromPinpoint(pinpoint).ToPinpoint().TemporaryIncompleted);
        }

        [Fact]
        public void OpenedActivity_ShowsItsSavedValues_EditsGoThroughTheCommandBus_AndAreReadBack()
        {
            var saved = SaveNew("J-" + Guid.NewGuid(), FillAll);
            var savedSub = saved.SubActivityStructures.Single();

            // open: the controls show the stored values
            var regs = Regs(Definition(210), savedSub);
            var code = regs.OfType<RegCodeControlViewModel>().Single();
            Assert.Equal(302, code.SelectedCode.Id);
            Assert.Equal(40, ((OneNumControlViewModel)regs.OfType<RegNumControlViewModel>().Single().Children.Single()).Value);
            Assert.Equal("Klart vand", ((OneTxtControlViewModel)regs.OfType<RegTxtControlViewModel>().Single().Children.Single()).Value);
            Assert.Equal(701, ((OneNatTypeControlViewModel)regs.OfType<RegNatTypeControlViewModel>().Single().Children.Single()).SelectedItem.Id);
            // The species entries are copied by hand because Regs builds no species controls.
            // Without them, the comparison would report a change.
            var unchanged = Collect(savedSub.Id, Definition(210), regs);
            unchanged.SpeciesRegStructures.AddRange(savedSub.SpeciesRegStructures);
            Assert.False(RegChangesDetector.IsSubActivityHasRegChanges(unchanged, savedSub));

            // edit: code 304 makes sub-activity 211 visible, which gets a text; core data changes
            code.SelectedCode = code.Codes.Single(c => c.Id == 304);
            ((OneNumControlViewModel)regs.OfType<RegNumControlViewModel>().Single().Children.Single()).Value = 55;
            // The "-B" suffix keeps the journal number unique while still letting the test trace
            // it back to the original.
            var edited = CoreData(saved.JournalNumber + "-B");
            var editedSub = Collect(savedSub.Id, Definition(210), regs);
            editedSub.SpeciesRegStructures.AddRange(savedSub.SpeciesRegStructures);
            var ruled = Regs(Definition(211));
            // The new controls are made visible directly, so Collect includes them in the new
            // sub-activity.
            ruled.ForEach(r => r.IsVisible = true);
            ((OneTxtControlViewModel)ruled.OfType<RegTxtControlViewModel>().Single().Children.Single()).Value = "Siden maj";
            var newSub = Collect(Guid.NewGuid(), Definition(211), ruled);
            // Code 304 and the number 55 make the collected form differ from what was stored.
            Assert.True(RegChangesDetector.IsSubActivityHasRegChanges(editedSub, savedSub));

            // save as ActivityViewModel does when not in add mode: create, delete, change batches
            var sender = Resolve<ICommandSender>();
            // ActivityViewModel's save order: first a batch that creates sub-activity 211, then
            // the delete batch, which is empty here, then one batch with the core data, the
            // location and the changed registrations.
            sender.SendBatch(new CreateNewSubActivityCommand(saved.Id, new List<SubActivityStructure> { newSub }));
            sender.SendBatch();
            sender.SendBatch(new ChangeActivityCoreDataCommand(saved.Id, edited.StartDateTime, edited.EndDateTime, edited.JournalNumber, edited.InventorStructures, edited.PurposeId, edited.NoteText),
                new EditLocationCommand(saved.Location.ID, saved.Location), new ChangeSubActivityRegsCommand(saved.Id, editedSub));

            var read = Resolve<IActivityReadModelFacade>().GetById(saved.Id);
            Assert.Equal(saved.JournalNumber + "-B", read.JournalNumber);
            var readSub = read.SubActivityStructures.Single(s => s.Id == savedSub.Id);
            // Each list holds a single entry, so the edit replaced the stored value rather than
            // adding a second one.
            Assert.Equal(304, readSub.CodeRegStructures.Single().CodeIdentifier);
            Assert.Equal(55, readSub.NumRegStructures.Single().Value);
            Assert.Equal(401, readSub.SpeciesRegStructures.Single().SpeciesIdentifier);
            // The new sub-activity is found by its definition id, because its local id was
            // generated in Collect.
            Assert.Equal("Siden maj", read.SubActivityStructures.Single(s => s.SubActivityDefinitionIdentifier == 211).TextRegStructures.Single().ValueText);
            // Reading back gives exactly the edited form, so a second save would find nothing to
            // change.
            Assert.False(RegChangesDetector.IsSubActivityHasRegChanges(editedSub, readSub));
        }

        [Fact]
        public void ACommittedActivityOpened_ItsUntouchedRegistrationsAreUnchanged_SoTheyKeepTheirServerIds()
        {
            var saved = SaveNew("J-" + Guid.NewGuid(), FillAll);
            // Commits the activity to the server through ClientJobTests.RunCommit; any failed task
            // fails the test.
            Assert.False(ClientJobTests.RunCommit(saved).HasFailedTask);
            var committedSub = Resolve<IActivityReadModelFacade>().GetById(saved.Id).SubActivityStructures.Single();

            var form = Collect(committedSub.Id, Definition(210), Regs(Definition(210), committedSub));
            form.SpeciesRegStructures.AddRange(committedSub.SpeciesRegStructures);

            // A positive RegIdentifier shows that the commit gave the registration a server id.
            Assert.True(committedSub.CodeRegStructures.Single().RegIdentifier > 0);
            // A form rebuilt from the committed data reports no changes, so saving it untouched
            // sends no registration change.
            Assert.False(RegChangesDetector.IsSubActivityHasRegChanges(form, committedSub));
        }

        [Fact]
        public void MainWindow_RemembersProgramAndType_AndShowsTheChildActivitiesOfTheSelection()
        {
            // disposed: their list reload (a Worker, WPF) must not answer other tests' ReselectParentActivityEvent
            using (var first = Resolve<MainWindowViewModel>())
            using (var main = Resolve<MainWindowViewModel>())
            {
                // Choosing program 10 and type 11 in one window stores them in the user
                // preference.
                first.SelectedProgram = first.Programs.Single(p => p.Identifier == 10);
                first.SelectedActivityType = first.ActivityTypes.Single(p => p.Identifier == 11);
                var up = AppConfigManager.Instance.GetUserPreference();
                Assert.Equal(new[] { 10, 11 }, new[] { up.ParentProgramIdentifier, up.ChildProgramIdentifier });

                // the next main window (InitializeData) picks the remembered program, which brings back the remembered type
                main.SelectedProgram = main.Programs.Single(p => p.Identifier == up.ParentProgramIdentifier);
                // The second window gets type 11 back from the preference once the remembered
                // program is chosen.
                Assert.Equal(11, main.SelectedActivityType.Identifier);
                Assert.True(main.EnableAdd);

                // An empty fill saves an open child activity with no registrations.
                var child = SaveNew("J-" + Guid.NewGuid(), r => { });
                // A parent station in program 10 with one child entry that points at the local
                // child by LocalChildActivityId.
                var station = new ActivityStructure
                {
                    ProgramId = 10, ProgramName = "Naturovervågning", AuthorityId = 101, StatusCode = 20, StartDateTime = new DateTime(2026, 4, 1), JournalNumber = "S-" + Guid.NewGuid(), LocalGUID = Guid.NewGuid(),
                    Location = new LocationStructure { ID = Guid.NewGuid(), Name = "Station", ShapeWkt = "POINT (550000 6200000)", SRId = 25832, GeomType = 3 },
                    ChildActivityStructures = { new ChildActivityStructure { Id = Guid.NewGuid(), LocalChildActivityId = child.Id, ProgramId = 11, StatusId = 20, StartDateTime = child.StartDateTime, StedNavn = "Skovsøen" } }
                };
                var stationId = Resolve<IActivityService>().SaveLocallyNewActivity(station);
                var item = Resolve<IActivityService>().Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = station.JournalNumber }).Single();
                var shown = new ManualResetEventSlim();
                bool? hasChildren = null;
                // The child list loads in the background, so the test waits on this callback
                // rather than reading the view at once.
                main.ShowChildActivities = b => { hasChildren = b; shown.Set(); };

                main.SelectedActivity = item;
                // Executing the selection command starts the child list load for the chosen
                // station.
                main.SelectedActivitiesChangedCommand.Execute(new List<ActivityItemModel> { item });

                // Waits at most 20 seconds; a timeout fails here instead of hanging the run.
                Assert.True(shown.Wait(TimeSpan.FromSeconds(20)));
                Assert.True(hasChildren);
                var listed = main.ChildActivityView.ChildActivities.Single();
                // The listed child is matched to the local child and shows its program, status and
                // parent program names.
                Assert.Equal(new object[] { child.Id, "Vandhuller", "Kladde", "Naturovervågning" }, new object[] { listed.LocalChildActivityId, listed.ProgramName, listed.StatusName, listed.ParentProgramName });
                Assert.Equal(stationId, main.ChildActivityView.ParentActivity.Id);
                Assert.True(main.ChildActivityView.IsEnableAdd);

                // the child view's actions get their handler with the arguments they pass
                var children = new List<ChildActivityItemModel> { listed };
                // The anonymous objects pass constructor arguments by name; the test checks that
                // each handler resolves with the argument names its action passes.
                Assert.NotNull(Container.Current.Resolve<ExportChildActivityHandler>(new { parentActivity = main.ChildActivityView.ParentActivity, childActivities = children }));
                Assert.NotNull(Container.Current.Resolve<OpenChildActivityHandler>(new { parentActivity = main.ChildActivityView.ParentActivity, childActivity = listed }));
                Assert.NotNull(Container.Current.Resolve<DeleteChildActivityHandler>(new { childActivities = children, parentActivity = main.ChildActivityView.ParentActivity }));
            }
        }

        [Fact]
        public void States_ACompleteActivityIsClosed_AnIncompleteOneOpen_NeitherCommittedButChanged()
        {
            // Filled, so saved as complete, and it shows up as closed.
            var closed = SaveNew("C-" + Guid.NewGuid(), FillAll);
            // Empty, so incomplete, and it shows up as open.
            var open = SaveNew("C-" + Guid.NewGuid(), r => { });
            Func<ActivityState, List<Guid>> list = state =>
            {
                List<ActivityItemModel> found = null;
                // found is read right after Execute returns, so the task must have called back by
                // then.
                new SearchLocalActivitiesTask(new SearchActivityOnViewCriterion { ActivityState = state, Keyword = "C-" }, Resolve<IActivityService>(), l => found = l).Execute();
                return found.Select(a => a.Id).ToList();
            };

            Assert.Contains(closed.Id, list(ActivityState.Closed));
            Assert.DoesNotContain(open.Id, list(ActivityState.Closed));
            Assert.Contains(open.Id, list(ActivityState.Opened));
            // Both were only saved locally and never committed, so neither counts as
            // committed-but-changed.
            Assert.DoesNotContain(list(ActivityState.CommittedButChangedLocally), id => id == open.Id || id == closed.Id);
        }

        [Fact]
        public void DownloadPlaces_PickOne_AndAssignTheUsersMainArea_TheActivityKeepsBoth()
        {
            // Cast to the concrete task so the test can set its client metadata and force a fresh
            // download.
            var task = (GetLocationListTask)Resolve<IProxyTask<LocationDto, StedStructure>>();
            task.ClientMetadata = Resolve<IMetadata>().GetStedMetadata();
            task.FreshDownload = true;

            var wait = new WaitDialogModel();
            // The download runs as a one-task scenario, the way missing metadata is fetched.
            var status = new ScenarioImpl("Hent manglende metadata", new List<IMetatadataTask> { task }).ExecuteRegisteredTasks(wait);

            // If the scenario does not complete, the error message of its single process is shown.
            Assert.True(ProcessStatus.Completed == status, wait.ProcessModels.Single().Result.ErrorMessage);
            // the place box's search with the geometry types program 11 allows (LocationGeometryViewModel.FilteredGeomTypes)
            var places = Resolve<StedMetadataManager>().Search(10, "sø", null, new List<int> { (int)GeomType.POLYGON, (int)GeomType.POINT }).ToList();
            var lake = places.Single(p => p.Name == "Skovsøen");
            // Nabosøen matches the search text "sø" but must not be among the hits.
            Assert.DoesNotContain(places, p => p.Name == "Nabosøen");

            var locations = Resolve<ILocationService>();
            // The main area is looked up by its display text among the user's collection main
            // areas.
            var area = locations.GetMainAreaById(locations.GetUserCollectionMainAreaIdTexts().Single(a => a.Text == "Skovområdet").Id);

            // LocationViewModel.UpdateData(place) and GetData() with the user's main area chosen (its IsWithinMainArea check runs
            // SqlGeometry, whose native library Linux lacks)
            var location = new LocationStructure { ID = Guid.NewGuid(), ObjectId = Guid.NewGuid(), Name = lake.Name, ShapeWkt = lake.ShapeWkt, SRId = 25832, GeomType = 3 };
            // UsageType 1 marks this as the chosen main area; the assertions below read it back by
            // that type.
            location.MainAreas.Add(new LocationMainAreaStructure { UsageType = 1, MainAreaId = area.Id, Name = area.Name });
            var saved = SaveNew("P-" + Guid.NewGuid(), FillAll, 0, location);

            Assert.Equal(new object[] { "Skovsøen", "POINT (550000 6200000)" }, new object[] { saved.Location.Name, saved.Location.ShapeWkt });
            // 951 is the id of the seeded area Skovområdet, stored with the location.
            Assert.Equal(new[] { 951 }, saved.Location.MainAreas.Where(m => m.UsageType == 1).Select(m => m.MainAreaId));
            // The local search item carries the main area ids too.
            Assert.Equal(new[] { 951 }, Resolve<IActivityService>().Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = saved.JournalNumber }).Single().MainAreaIds);
        }

        [Fact]
        public void ExportToNat_ThenImport_RestoresADeletedLocalActivity_AndACommittedOneReplacesItsLocalCopy()
        {
            var local = SaveNew("N-" + Guid.NewGuid(), FillAll);
            // A random non-zero identifier makes this a committed activity; the range makes a
            // clash with activities from earlier runs in the same database unlikely.
            var committed = SaveNew("N-" + Guid.NewGuid(), FillAll, new Random().Next(100000, 900000));
            var committedId = committed.Id;
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nat");
            var service = Resolve<IActivityService>();
            var facade = Resolve<IActivityReadModelFacade>();

            new ExportActivityTask(new List<Guid> { local.Id, committedId }, file, service, facade).Execute();
            // The local activity is deleted before the import, so the import has to bring it back.
            Resolve<ICommandSender>().Send(new DeleteActivityCommand(local.Id));
            // The check reports true because the file holds an activity that still exists, the
            // committed one.
            Assert.True(service.CheckImportingActivitiesExist(file));
            service.ImportActivities(file);

            var found = service.Search(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = "N-" }).ToList();
            // The restored activity is found by journal number among the local-only activities
            // (ActivityId 0), excluding the committed one's old id.
            var restored = facade.GetById(found.Single(a => a.Id != committedId && a.ActivityId == 0 && facade.GetById(a.Id).JournalNumber == local.JournalNumber).Id);
            Assert.Equal(302, restored.SubActivityStructures.Single().CodeRegStructures.Single().CodeIdentifier);
            // Exactly one activity carries the committed identifier, and its old local id is gone,
            // so the import replaced the local copy.
            Assert.Single(found, a => a.ActivityId == committed.Identifier);
            Assert.DoesNotContain(found, a => a.Id == committedId);
            // The temp file is deleted only when every assertion passes.
            File.Delete(file);
        }
    }
}
