/*
 * Drives the document jobs of an activity: creating, editing and deleting a local document through
 * the create and update view models and the command bus. It then covers the server side once the
 * activity is committed. A committed activity is built by attaching a temp file with
 * DocumentCreateCommand and running ClientJobTests.RunCommit. Downloads go through DocumentGetTask
 * and GetActivityByIdentifierTask run by UserJobsTests.Run, with results captured in callbacks.
 * Each test instance's constructor reads ClientSession.User so the shared session exists first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// An activity's documents: the create and edit dialogs as the documents tab and DocumentViewModel resolve them.
    /// DocumentViewModel (and so the tab's list) needs IDialogService, whose DialogService has MessageBoxResult in its
    /// signatures and can't load under Mono; the file dialogs, Process.Start (open, save as) and the Worker need Windows/WPF.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class DocumentJobsTests
    {
        /// <summary>
        /// Reading ClientSession.User starts the shared session on first use; the value itself is
        /// not needed.
        /// </summary>
        public DocumentJobsTests()
        {
            var user = ClientSession.User;
        }

        /// <summary>
        /// Resolved again on each access; the dialogs take program 11 from the downloaded metadata
        /// as their program.
        /// </summary>
        private static ProgramStructure Program { get { return Container.Current.Resolve<IProgramRepository>().GetBy(11); } }

        /// <summary>
        /// Writes the text to a uniquely named temp .txt file, whose extension becomes the stored
        /// document's file type.
        /// </summary>
        private static string TempFile(string text)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void Documents_AFileIsAttachedEditedAndDeleted_InTheUsersFolderAndTheLocalDatabase()
        {
            var activity = ClientJobTests.SaveLocalActivity(20, false);
            var changed = new List<DocumentStructure>();
            var events = Container.Current.Resolve<IEventAggregator>();
            // The token is unsubscribed in finally because the aggregator is shared by the whole
            // session and would keep collecting events in later tests.
            var token = events.GetEvent<DocumentChangedEvent>().Subscribe(changed.Add, ThreadOption.PublisherThread, true);
            try
            {
                // DocumentsViewModel.DoCreateCommand's dialog
                var create = UserJobsTests.ViewModel<DocumentCreateViewModel>(new { locationName = "", documentCount = 0, localActivityId = activity.Id, activityId = activity.Identifier, program = Program, activityLocation = activity.Location });
                create.Filename = "Foto";
                // With only a file name set, saving stays disabled until a file path is chosen.
                Assert.False(create.SaveButtonEnabled);
                create.FilePath = TempFile("Vandhul");
                Assert.True(create.SaveButtonEnabled);
                create.SaveCommand.Execute(null);

                var stored = ActivityJobsTests.Facade.GetById(activity.Id).DocumentStructures.Single();
                Assert.Equal("Foto", stored.TitleName);
                Assert.Equal("txt", stored.FileTypeName);
                // The file is stored in the user's documents folder under the document's Id plus
                // the original extension, with the temp file's content.
                Assert.Equal(Path.Combine(AppConfigManager.Instance.EnsureDocumentsFolderForCurrentUser(), stored.Id + ".txt"), stored.LocalPathFile);
                Assert.Equal("Vandhul", File.ReadAllText(stored.LocalPathFile));
                // Saving closes the dialog.
                Assert.False(create.IsOpen);

                // DocumentViewModel.DoEditCommand's dialog
                var edit = UserJobsTests.ViewModel<DocumentUpdateViewModel>(new { program = Program, documentStructure = stored });
                edit.Description = "Set fra nord";
                edit.SaveCommand.Execute(null);
                Assert.Equal("Set fra nord", ActivityJobsTests.Facade.GetById(activity.Id).DocumentStructures.Single().DescriptionText);
                // Creating and editing each publish DocumentChangedEvent for the same document, so
                // two entries with its Id are expected.
                Assert.Equal(new[] { stored.Id, stored.Id }, changed.Select(d => d.Id));

                // DocumentViewModel.DoDeleteCommand
                Container.Current.Resolve<ICommandSender>().Send(new DocumentDeleteCommand(stored.Id));
                Assert.Empty(ActivityJobsTests.Facade.GetById(activity.Id).DocumentStructures);
            }
            finally
            {
                events.GetEvent<DocumentChangedEvent>().Unsubscribe(token);
            }
        }

        /// <summary>
        /// Saves a complete activity, attaches a temp file by command and commits it, failing the
        /// test if any commit task failed. It returns the read model reloaded after the commit, so
        /// the server ids are present.
        /// </summary>
        private static ActivityStructure CommittedWithDocument()
        {
            var activity = ClientJobTests.SaveLocalActivity(20, true);
            var file = TempFile("Kort over søen");
            var attached = new DocumentStructure { Id = Guid.NewGuid(), LocalActivityId = activity.Id, TitleName = "Kort", FileTypeName = "txt", LocalPathFile = file, FileDateTime = DateTime.Now };
            Container.Current.Resolve<ICommandSender>().Send(new DocumentCreateCommand(attached.Id, attached));
            // The activity is reloaded after attaching, so the structure handed to the commit
            // includes the document.
            Assert.False(ClientJobTests.RunCommit(ActivityJobsTests.Facade.GetById(activity.Id)).HasFailedTask);
            return ActivityJobsTests.Facade.GetById(activity.Id);
        }

        /// <summary>
        /// After commit the document has its own positive Identifier and the activity's server id.
        /// DocumentGetTask fetches the content by those two ids, and it must match the text
        /// attached earlier.
        /// </summary>
        [Fact]
        public void Documents_OfACommittedActivity_CarryTheServerIds_ThatTheDownloadFetchesTheFileBy()
        {
            var committed = CommittedWithDocument();
            var doc = committed.DocumentStructures.Single();
            Assert.True(doc.Identifier > 0);
            Assert.Equal(committed.Identifier, doc.ActivityId);
            // DocumentViewModel.DownloadFile: DocumentGetTask with the view model's ids, then the file written into the user's folder and its path stored
            byte[] content = null;
            UserJobsTests.Run(new[] { new DocumentGetTask(doc.Identifier, doc.ActivityId, c => content = c, ClientSession.Log) });
            // File.WriteAllText wrote UTF-8 without a byte order mark, so decoding the bytes as
            // UTF-8 gives the original text back, ø included.
            Assert.Equal("Kort over søen", System.Text.Encoding.UTF8.GetString(content));
            var path = Path.Combine(AppConfigManager.Instance.EnsureDocumentsFolderForCurrentUser(), doc.Id + ".txt");
            File.WriteAllBytes(path, content);
            Container.Current.Resolve<ICommandSender>().Send(new DocumentUpdateDocumentLocalPathFileCommand(doc.Id, path));
            Assert.Equal(path, ActivityJobsTests.Facade.GetById(committed.Id).DocumentStructures.Single().LocalPathFile);
        }

        /// <summary>
        /// Deletes the committed activity's local copy, downloads it by its server Identifier and
        /// saves it as a new local activity. The document must point to the new local id while
        /// keeping the server activity id.
        /// </summary>
        [Fact]
        public void Documents_OfADownloadedSearchHit_BelongToItsLocalCopy()
        {
            var committed = CommittedWithDocument();
            Container.Current.Resolve<ICommandSender>().Send(new DeleteActivityCommand(committed.Id));

            // SearchActivityViewModel.DoGetActivity: the hit fetched and stored locally
            var stored = Guid.Empty;
            // The callback saves the fetched activity and captures its new local id; stored stays
            // Guid.Empty if the callback never runs.
            UserJobsTests.Run(new[] { new GetActivityByIdentifierTask(committed.Identifier, a => stored = Container.Current.Resolve<IActivityService>().SaveLocallyNewActivity(a), ClientSession.Log) });

            var document = ActivityJobsTests.Facade.GetById(stored).DocumentStructures.Single();
            Assert.Equal(new object[] { stored, committed.Identifier }, new object[] { document.LocalActivityId, document.ActivityId });
        }
    }
}
