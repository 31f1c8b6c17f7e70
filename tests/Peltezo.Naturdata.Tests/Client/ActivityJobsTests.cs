/*
 * Drives the activity jobs end to end against the shared server fixture. Each test makes its
 * activities through Committed or ClientJobTests.SaveLocalActivity, builds the view model through
 * UserJobsTests.ViewModel as the client would, checks the flags it shows, and then runs the tasks
 * its command would hand on through UserJobsTests.Run. Results are read back twice, locally
 * through Facade and on the server through FromServer, so a check can tell a local-only change
 * from one the server took. Every helper resolves from Container.Current, so the container must be
 * set up before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// Delete, set status, replace with the server's version: the view models as MainWindowViewModel resolves
    /// them, then the task chain their commands hand to a Worker (Worker, popups and message boxes need WPF, which Mono lacks).
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class ActivityJobsTests
    {
        public ActivityJobsTests()
        {
            var user = ClientSession.User;
        }

        /// <summary>
        /// The facade is resolved again on every access, so it always follows whatever
        /// Container.Current holds at that moment.
        /// </summary>
        internal static IActivityReadModelFacade Facade { get { return Container.Current.Resolve<IActivityReadModelFacade>(); } }

        /// <summary>
        /// Saves a local activity and commits it, and a failed commit task fails the calling test
        /// at once. It then re-reads the activity through the facade so the caller gets the stored
        /// state after the commit, not the copy that was saved before it.
        /// </summary>
        internal static ActivityStructure Committed()
        {
            var local = ClientJobTests.SaveLocalActivity(20, true);
            Assert.False(ClientJobTests.RunCommit(local).HasFailedTask);
            return Facade.GetById(local.Id);
        }

        /// <summary>
        /// Reads the given ids through the facade and hands the list to UserJobsTests.ViewModel
        /// under the name acts, so the view model starts from the current local state.
        /// </summary>
        private static ActivitySetStatusViewModel StatusView(params Guid[] ids)
        {
            return UserJobsTests.ViewModel<ActivitySetStatusViewModel>(new { acts = Facade.GetByIds(ids).ToList() });
        }

        /// <summary>ActivitySetStatusViewModel.Run for the group that offers the action: one UpdateActivityStatusTask per activity.</summary>
        private static void SetStatus(ActivitySetStatusViewModel view, int actionId)
        {
            // Single throws unless exactly one group offers the action, so a test fails both when
            // the action is missing and when two groups offer it.
            var group = view.ActivityWithPossibleActionViewModels.Single(g => g.Actions.Any(a => a.Action.ActionID == actionId));
            var sender = Container.Current.Resolve<ICommandSender>();
            var action = Container.Current.Resolve<IActionRoleRepository>().GetBy(actionId);
            // Each activity of the group gets its own task, and the local status changes only
            // through the callback, which sends ChangeActivityStatusCodeCommand after the server
            // step.
            UserJobsTests.Run(group.Acts.Select(x => new UpdateActivityStatusTask(x, action, (id, status, alternative) => sender.Send(new ChangeActivityStatusCodeCommand(id, status, alternative)), ClientSession.Log)));
        }

        /// <summary>
        /// The task's result is read right after Execute, so the callback must already have run by
        /// then; found stays null when it is never called or is called with null, which the
        /// deletion test relies on.
        /// </summary>
        private static ActivityStructure FromServer(int identifier)
        {
            ActivityStructure found = null;
            new GetActivityByIdentifierTask(identifier, a => found = a, ClientSession.Log).Execute();
            return found;
        }

        [Fact]
        public void SetStatus_OffersTheUsersActionsForTheStatus_AndTheChosenActionChangesItOnServerAndLocally()
        {
            var activity = Committed();
            var view = StatusView(activity.Id);

            // With a single activity there is exactly one group, so Single needs no filter here.
            var group = view.ActivityWithPossibleActionViewModels.Single();
            Assert.True(view.CanChangeStatus);
            Assert.Equal(30, group.FromStatus.Id);
            // Assert.Equal compares sequences, so the order of the offered actions matters as well
            // as their ids.
            Assert.Equal(new[] { 2, 3 }, group.Actions.Select(a => a.Action.ActionID));
            SetStatus(view, 3);

            // After action 3 the status moves from 30 to 50, and LocalStatus stays Committed, so
            // the change is not held as a pending local edit.
            var local = Facade.GetById(activity.Id);
            Assert.Equal(50, local.StatusCode);
            Assert.Equal(LocalActivityStatus.Committed, local.LocalStatus);
            Assert.Equal(50, FromServer(activity.Identifier).StatusCode);
        }

        [Fact]
        public void Commit_SendsTheStartActionOnlyWhenAskedFor_AndOnlyWhereItBegins()
        {
            // committed (now at 30), changed and committed again: no start action
            var again = Committed();
            var sender = Container.Current.Resolve<ICommandSender>();
            // Appending -B to the journal number makes the committed activity locally changed, so
            // the commit that follows has something to send.
            sender.Send(new ChangeActivityCoreDataCommand(again.Id, again.StartDateTime, null, again.JournalNumber + "-B", again.InventorStructures, again.PurposeId, null));
            Assert.False(ClientJobTests.RunCommit(Facade.GetById(again.Id)).HasFailedTask);
            // Every commit history entry of the activity must be free of an error message, not
            // just the last one.
            Assert.All(Container.Current.Resolve<IActivityCommitHistoryReadRepository>().GetFor(again.Id), h => Assert.Null(h.ErrorMessage));
            Assert.Equal(30, FromServer(again.Identifier).StatusCode);

            // set status of a changed draft at 20: ActivitySetStatusViewModel commits it without the start action, then runs the chosen one
            var draft = Committed();
            // Actions 3 and then 4 take the committed activity back to a draft before its core
            // data is changed.
            SetStatus(StatusView(draft.Id), 3);
            SetStatus(StatusView(draft.Id), 4);
            sender.Send(new ChangeActivityCoreDataCommand(draft.Id, draft.StartDateTime, null, draft.JournalNumber + "-B", draft.InventorStructures, draft.PurposeId, null));
            Assert.False(ClientJobTests.RunCommit(Facade.GetById(draft.Id), false).HasFailedTask);
            SetStatus(StatusView(draft.Id), 1);
            // Only action 1 after the commit may move the server status, so 30 here shows the
            // commit itself sent no start action.
            Assert.Equal(30, FromServer(draft.Identifier).StatusCode);
        }

        [Fact]
        public void ChildActivity_StoredLocally_IsLinkedToItsLocalCopy_AndOffersSetStatus()
        {
            var child = Committed();
            // The child entry points at the committed activity through its server Identifier, with
            // status 30 as the commit left it, so the facade has to find the local copy by that
            // identifier.
            var parent = ClientJobTests.SaveLocalActivity(20, false, new ChildActivityStructure { Id = Guid.NewGuid(), ActivityId = child.Identifier, ProgramId = 11, StatusId = 30, StartDateTime = child.StartDateTime });

            var listed = Facade.GetChildActivities(new[] { parent.Id }).Single();
            var view = UserJobsTests.ViewModel<ChildActivityViewModel>();
            // The command gets the listed item as the selection, and this is what drives
            // IsSetStatusEnabled.
            view.SelectedActivitiesChangedCommand.Execute(new List<ChildActivityItemModel> { listed });

            // The link is checked both on the listed item and through the child facade looked up
            // by server identifier, so both paths must resolve to the same local Id.
            Assert.Equal(child.Id, listed.LocalChildActivityId);
            Assert.Equal(child.Id, Container.Current.Resolve<IChildActivityReadModelFacade>().GetById(child.Identifier).LocalChildActivityId);
            Assert.True(view.IsSetStatusEnabled);
        }

        [Fact]
        public void SetStatus_CountsUncommittedActivitiesAndThoseWithoutAnActionForTheUser_AndOffersNothingForThem()
        {
            var approved = Committed();
            // Action 2 leaves the activity with no action the signed-in user may take.
            SetStatus(StatusView(approved.Id), 2);
            var local = ClientJobTests.SaveLocalActivity(20, false);

            // The mix of one approved and one uncommitted activity must raise both warnings and
            // offer no change at all.
            var view = StatusView(approved.Id, local.Id);

            Assert.True(view.UncommittedVisible);
            Assert.True(view.UserNotHaveRightVisible);
            Assert.False(view.CanChangeStatus);
        }

        [Fact]
        public void Deletion_OfAnUnfinishedCommittedActivity_IsOfferedOnTheServer_AndDeletesItThereAndLocally()
        {
            var draft = Committed();
            SetStatus(StatusView(draft.Id), 3);
            SetStatus(StatusView(draft.Id), 4);
            var approved = Committed();
            SetStatus(StatusView(approved.Id), 2);
            var local = ClientJobTests.SaveLocalActivity(20, false);

            var view = UserJobsTests.ViewModel<ActivityDeletionViewModel>(new { delActs = Facade.GetByIds(new[] { draft.Id, approved.Id, local.Id }).ToList() });

            // All three flags must be set for this mix of a draft, an approved and an uncommitted
            // activity, while DeleteVisible stays off.
            Assert.True(view.Under100Visible && view.Over100Visible && view.UncommittedVisible);
            Assert.False(view.DeleteVisible);
            // DoDeleteOnServerCommand: the rest locally, the unfinished one on the server, whose callback deletes it locally
            var sender = Container.Current.Resolve<ICommandSender>();
            // The approved and the local activity are deleted locally in one batch, so the
            // approved one stays on the server, as checked at the end.
            sender.SendBatch(new DeleteActivityCommand(approved.Id), new DeleteActivityCommand(local.Id));
            // The callback's id is mapped through the facade to the local Id before the delete
            // command is sent, so the local row goes only after the server delete succeeded.
            UserJobsTests.Run(new[] { new ActivityDeleteByIdentifierTask(draft.Identifier, id => sender.Send(new DeleteActivityCommand(Facade.GetById(id).Id)), ClientSession.Log) });
            Assert.Empty(Facade.GetByIds(new[] { draft.Id, approved.Id, local.Id }));
            Assert.Null(FromServer(draft.Identifier));
            Assert.NotNull(FromServer(approved.Identifier));
        }

        [Fact]
        public void Deletion_Locally_RemovesCommittedAndLocalActivitiesFromTheDatabaseOnly()
        {
            var committed = Committed();
            var local = ClientJobTests.SaveLocalActivity(20, false);
            var view = UserJobsTests.ViewModel<ActivityDeletionViewModel>(new { delActs = Facade.GetByIds(new[] { committed.Id, local.Id }).ToList() });

            Assert.True(view.DeleteLocallyVisible);
            // CallPrivate reaches the private method by its name, so renaming that method breaks
            // this test only when it runs.
            UserJobsTests.CallPrivate(view, "DeleteAllActivitiesLocally");

            Assert.Empty(Facade.GetByIds(new[] { committed.Id, local.Id }));
            // The committed activity still exists on the server, so the local delete never reached
            // it.
            Assert.NotNull(FromServer(committed.Identifier));
        }

        [Fact]
        public void Replace_DropsTheLocalChangesOfACommittedActivity_ForTheServersVersion()
        {
            var activity = Committed();
            // Changing the journal number makes the committed activity CommittedButChangedLocally,
            // which is the state Replace has to undo.
            Container.Current.Resolve<ICommandSender>().Send(new ChangeActivityCoreDataCommand(activity.Id, activity.StartDateTime, null, "lokal ændring", activity.InventorStructures, activity.PurposeId, null));
            Assert.Equal(LocalActivityStatus.CommittedButChangedLocally, Facade.GetById(activity.Id).LocalStatus);

            // MainWindowViewModel.DoUpdateCommittedActivities: the selection's server ids, each fetched and stored anew
            var sender = Container.Current.Resolve<ICommandSender>();
            var service = Container.Current.Resolve<IActivityService>();
            // Inside each callback the local copy is deleted before the server version is saved,
            // so the later lookup by identifier finds exactly one row instead of two.
            var tasks = Facade.GetByIds(new[] { activity.Identifier }).Select(x => new GetActivityByIdentifierTask(x.Identifier, result =>
            {
                sender.Send(new DeleteActivityCommand(x.Id));
                service.SaveLocallyNewActivity(result);
            }, ClientSession.Log));
            UserJobsTests.Run(tasks);

            var replaced = Facade.GetById(activity.Identifier);
            // The journal number is back to the value committed earlier, so the local edit is gone
            // and the activity counts as Committed again.
            Assert.Equal(activity.JournalNumber, replaced.JournalNumber);
            Assert.Equal(LocalActivityStatus.Committed, replaced.LocalStatus);
            Assert.Single(Facade.GetByIds(new[] { activity.Identifier }));
        }
    }
}
